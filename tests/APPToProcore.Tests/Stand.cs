using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Shared;

namespace APPToProcore.Tests
{
    /// <summary>
    /// The stand-in Procore service on a free port, and the add-in's settings pointed at it.
    /// </summary>
    public sealed class Stand : IDisposable
    {
        public readonly ProcoreServer.Server Server;
        public readonly string Url;
        public readonly ListView Log = new ListView { View = View.Details };

        private Stand(string seed)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string seedFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            if (seed != null) File.WriteAllText(seedFile = Path.GetTempFileName(), seed);
            Server = new ProcoreServer.Server(seedFile);
            Server.Start(port);
            Url = "http://127.0.0.1:" + port + "/";

            ST.LoadSettings();
            ST.URL = Url;
            ST.LoginURL = Url;
            ST.PointEndPoints();
            ST.PC_CompanyID = 0;
            ST.LastToken = ST.RefreshToken = Rest.Token = string.Empty;
            ST.TokenExpieryDateTime = DateTime.MinValue;
            ST.AllowSubProjectSelection = false;
            ST.ShowAllEntitledCompanies = false;
            Log.Columns.AddRange(new[] { new ColumnHeader(), new ColumnHeader(), new ColumnHeader() });
            LG.SetupLogging(new Logging.LogSettings { ListViewOutputControl = Log });
        }

        /// <summary>Signs in with tokens the stand-in issued.</summary>
        public JObject SignIn()
        {
            JObject t = Server.IssueTokens();
            ST.LastToken = Rest.Token = (string)t["access_token"];
            ST.RefreshToken = (string)t["refresh_token"];
            ST.TokenExpieryDateTime = DateTime.Now.AddHours(1);
            return t;
        }

        public string LogText { get { return Text(Log); } }

        public static string Text(ListView log)
        {
            return string.Join("\n", log.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text.Trim() + " | " + i.SubItems[2].Text.Trim()));
        }

        /// <summary>A fresh copy of the sample project.</summary>
        public static Teamplan.Project Sample()
        {
            string copy = Path.GetTempFileName();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-project.json"), copy, true);
            return Teamplan.Project.Load(copy);
        }

        public void Dispose() { Server.Stop(); }

        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();
        private static readonly Thread UiThread = StartUiThread();

        private static Thread StartUiThread()
        {
            var t = new Thread(() => { foreach (Action a in UiWork.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        /// <summary>
        /// Runs a test with a stand-in service on the one thread that every window of the test run
        /// lives on, as the host's windows live on its UI thread (Mono posts every window's
        /// continuations to the first thread that made a WinForms synchronization context).
        /// </summary>
        public static void OnUi(Action<Stand> test, string seed = null)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try { using (var stand = new Stand(seed)) test(stand); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Pumps the window messages until the condition holds.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs the add-in's task on this thread, as its window would, until it ends.</summary>
        public static T Run<T>(Func<System.Threading.Tasks.Task<T>> start)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var task = start();
            WaitFor(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>Shows a form with its async continuations coming back to this thread.</summary>
        public static T Show<T>(T form) where T : Form
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            form.Show();
            return form;
        }

        /// <summary>Opens the main window and waits until it has listed the projects.</summary>
        public static frmMain Open(Teamplan.Application app)
        {
            var frm = Show(new frmMain(app));
            try { WaitFor(() => Listed(frm)); }
            catch (TimeoutException) { throw new TimeoutException("Projects not listed; the log: " + Text(frm.lsv_log)); }
            return frm;
        }

        public static bool Listed(frmMain f) { return Field<ComboBox>(f, "cbo_Projects").Items.Count > 0; }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
