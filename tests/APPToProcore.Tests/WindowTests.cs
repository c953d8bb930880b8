/*
 * These tests cover the main window: starting it from the add-in, the state without an open
 * project, automatic choice of a sole company, and copying the log. Execute starts a 50 ms
 * WinForms timer and then calls the add-in's ApplicationStart and Execute. The timer finds the
 * open frmMain and, once the ready predicate holds, runs the test action and closes the form. The
 * assertions after Execute rely on that action having run by the time Execute returns. The other
 * tests open the form through Stand.Open and close it themselves.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using APPToProcore.Properties;
using Shared;
using Teamplan;
using Xunit;
using Application = Teamplan.Application;

namespace APPToProcore.Tests
{
    public class WindowTests
    {
        /// <summary>Clicks the add-in's button and hands the main window over once it is ready.</summary>
        static void Execute(Application app, Func<frmMain, bool> ready, Action<frmMain> act)
        {
            // This is the WinForms timer, so Tick runs on the UI thread and can touch the form.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                frmMain f = System.Windows.Forms.Application.OpenForms.OfType<frmMain>().FirstOrDefault();
                // Ticks keep firing until the window exists and the predicate says it is ready.
                if (f == null || !ready(f)) return;
                // Stopping first keeps a later tick from running the action again.
                timer.Stop();
                act(f);
                // Closing the window is what the size check below depends on.
                f.Close();
            };
            timer.Start();
            var addin = new AddinMain();
            addin.ApplicationStart(app);
            addin.Execute("");
        }

        [Fact]
        public void ExecuteShowsTheWindowOnTheActiveProjectAndSavesItsSizeOnClosing()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                ST.SaveSettings();
                string title = null, log = null;
                Execute(new Application { ActiveProject = Stand.Sample() }, Stand.Listed, f =>
                {
                    title = f.Text;
                    log = Stand.Text(f.lsv_log);
                    f.Size = new Size(640, 480);
                });
                Assert.StartsWith("Powerproject Integration with Procore     v", title);
                Assert.Contains("Selected project | Office fit-out", log);
                // The 640×480 size set in the action must be stored in the settings once the
                // window closes.
                Assert.Equal(new Size(640, 480), Settings.Default.FrmMainSize);
            });
        }

        [Fact]
        public void WithoutAnOpenProjectTheWindowAsksForOneAndOkStaysOff()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                var frm = Stand.Open(new Application());
                Assert.Contains("Please Open a project before running this addon", Stand.Text(frm.lsv_log));
                // With no project open, OK stays disabled.
                Assert.False(Stand.Field<Button>(frm, "btn_OK").Enabled);
                frm.Close();
            });
        }

        [Fact]
        public void TheSoleCompanyIsChosenAndItsProjectsListed()
        {
            // This seed holds one company and two projects and is passed to Stand.OnUi as its
            // second argument.
            string seed = "{\"companies\":[{\"id\":7001,\"name\":\"Only Builders\",\"is_active\":true}],\"projects\":[" +
                "{\"id\":7101,\"company_id\":7001,\"name\":\"A\",\"display_name\":\"A-1 Alpha\",\"project_number\":\"A-1\"}," +
                "{\"id\":7102,\"company_id\":7001,\"name\":\"B\",\"display_name\":\"B-2 Beta\",\"project_number\":\"B-2\"}]}";
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                var frm = Stand.Open(new Application { ActiveProject = Stand.Sample() });
                var projects = Stand.Field<ComboBox>(frm, "cbo_Projects");

                Assert.Equal(7001, ST.PC_CompanyID);
                Assert.Equal("Only Builders", Stand.Field<ComboBox>(frm, "cbo_companies").Items.Cast<Company>().Single().Name);
                Assert.Equal(new[] { "A-1 Alpha", "B-2 Beta" }, projects.Items.Cast<Project_pc>().Select(p => p.DisplayName));
                // The company is chosen without user input, and the first listed project, 7101,
                // becomes the selection, which enables OK.
                Assert.Equal(7101, ST.PC_ProjectID);
                Assert.True(Stand.Field<Button>(frm, "btn_OK").Enabled);
                frm.Close();
            }, seed);
        }

        [Fact]
        public void TheLogIsCopiedWithCtrlCAndFromItsMenu()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                var frm = Stand.Open(new Application { ActiveProject = Stand.Sample() });
                // The key handler is private, so it is found and invoked through reflection with
                // Ctrl+C.
                var keyDown = typeof(frmMain).GetMethod("lsv_log_KeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                keyDown.Invoke(frm, new object[] { frm.lsv_log, new KeyEventArgs(Keys.C | Keys.Control) });
                // Copied rows put a tab between columns.
                Assert.Contains("Information\t Selected project\t Office fit-out\t", Clipboard.GetText());

                // Resetting the clipboard makes sure the next assertion sees the menu item's copy
                // and not the Ctrl+C text.
                Clipboard.SetText("-");
                Stand.Field<ToolStripMenuItem>(frm, "copyToolStripMenuItem").PerformClick();
                Assert.Contains("Change\t Added string UDF\t ProcoreProjectID\t", Clipboard.GetText());
                frm.Close();
            });
        }
    }
}
