// Stand-in for the host program: it writes what the host's installation holds (the add-ins folder,
// the install path and the help panel file in the registry), opens the project file named on its
// command line, starts the add-in and loads it, prints the ribbon, then clicks the add-in's button.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AddIn;
using Microsoft.Win32;
using Teamplan;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Host <project.json>");
                return 2;
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Install(folder);

            var app = new Application { ActiveProject = Project.Load(Path.GetFullPath(args[0])) };
            IElecosoftAPPAddIn addin = LoadAddIn(folder, app);
            PrintRibbon(app);
            addin.Execute("");
            return 0;
        }

        /// <summary>The registry values and help file that the host's installation provides.</summary>
        public static void Install(string folder)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\Asta\Powerproject Teamplan\1.0\Paths7"))
                k.SetValue("CSharpAddinPath", folder);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AstaPowerproject.exe"))
                k.SetValue("Path", folder);
            string help = Path.Combine(folder, "ribbon_help.xml");
            if (!File.Exists(help)) File.WriteAllText(help, "<taskpanel></taskpanel>");
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Asta\PowerProject TeamPlan\1.0\Misc"))
                k.SetValue("DynHelpRibbon", help);
        }

        /// <summary>Creates the add-in found in the add-ins folder, starts it and loads it.</summary>
        public static IElecosoftAPPAddIn LoadAddIn(string folder, Application app)
        {
            Assembly asm = Assembly.LoadFrom(Path.Combine(folder, "APPToProcore.dll"));
            Type t = asm.GetTypes().First(x => typeof(IElecosoftAPPAddIn).IsAssignableFrom(x) && !x.IsAbstract);
            var addin = (IElecosoftAPPAddIn)Activator.CreateInstance(t);
            addin.ApplicationStart(app);
            addin.Load();
            return addin;
        }

        private static void PrintRibbon(Application app)
        {
            foreach (RibbonTab tab in app.CommandBars.Item(0).RibbonTabs)
            {
                Console.WriteLine("Tab: " + tab.Name);
                foreach (RibbonGroup grp in tab.RibbonGroups)
                {
                    Console.WriteLine("  Group: " + grp.Name);
                    foreach (CommandBarControl c in grp.Controls)
                        Console.WriteLine("    Button: {0} | tooltip: {1} | macro: {2} | icon: {3}", c.Caption, c.DescriptionText, c.Parameter, c.IconFile);
                }
            }
        }
    }
}
