/*
 * Drives the add-in against the stub host, and tests in the assembly run one at a time because of
 * the CollectionBehavior attribute. The first test installs the add-in, starts it and loads it
 * twice, then checks that the ribbon holds a single tab, group and button and that the help file
 * holds a single AddIns entry. It then reaches the private AssertHelpPanelItem to fill in a
 * missing file name. The second test runs TeamplanFuncs.PreChecks twice on a two-task project and
 * checks the user fields, the mount flag, the tree selection and the current view.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using APPToProcore;
using Teamplan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace APPToProcore.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartAndLoadPutOneButtonOnTheRibbonAndOneHelpEntry()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Removes a help file left by an earlier run, so the count of one below reflects only
            // what this run writes.
            File.Delete(Path.Combine(folder, "ribbon_help.xml"));
            Host.Program.Install(folder);
            var app = new Application { ActiveProject = new Project() };

            var addin = new AddinMain();
            addin.ApplicationStart(app);
            addin.Load();
            // The second Load is deliberate: each Single() below fails if loading again added
            // another tab, group, button or help entry.
            addin.Load();

            RibbonTab tab = app.CommandBars.Item(0).RibbonTabs.Cast<RibbonTab>().Single();
            Assert.Equal("Add-Ins", tab.Name);
            RibbonGroup grp = tab.RibbonGroups.Cast<RibbonGroup>().Single();
            Assert.Equal("Integrations", grp.Name);
            CommandBarControl button = grp.Controls.Cast<CommandBarControl>().Single();
            Assert.Equal("!APPToProcore:", button.Parameter);
            Assert.Equal("Upload to Procore", button.Caption);
            Assert.StartsWith("Creates or updates", button.DescriptionText);
            Assert.EndsWith("ProcoreIcon.ico", button.IconFile);

            var help = new XmlDocument();
            help.Load(Path.Combine(folder, "ribbon_help.xml"));
            // Selects the HelpItem elements of the group whose Caption is AddIns.
            XmlNodeList items = help.SelectNodes("/taskpanel/group[@Caption='AddIns']/HelpItem");
            Assert.Equal(1, items.Count);
            Assert.Equal("Local file test", items[0].Attributes["Caption"].Value);

            // An entry written before without a file name gets the file name.
            items[0].Attributes.RemoveNamedItem("Filename");
            var item = new ToolbarHelper.XMLHelpItem { Caption = "Local file test", Filename = "TestHelp.pdf" };
            // The private method is reached by reflection and given the group node, the wanted
            // item and the document. The test expects it to return true and to write Filename onto
            // the existing element.
            MethodInfo update = typeof(ToolbarHelper).GetMethod("AssertHelpPanelItem", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)update.Invoke(new ToolbarHelper(), new object[] { items[0].ParentNode, item, help }));
            Assert.Equal("TestHelp.pdf", ((XmlElement)items[0]).GetAttribute("Filename"));
        }

        [Fact]
        public void PreChecksCreateTheUserFieldsOnceAndKeepTheSelection()
        {
            Shared.LG.SetupLogging(new Logging.LogSettings());
            var prj = new Project { Name = "Checks" };
            // Task 37 is the project row and task 38 is its child, which is selected before the
            // checks run.
            prj.Tasks.Add(new ExpandedTask { ID = 37, Name = "Checks", IsProject = true });
            prj.Tasks.Add(new ExpandedTask { ID = 38, Name = "Task", Parent = 37 });
            prj.CurrentView.ProjectTree().SetProjectTreeSelection(new[] { 38 });

            Assert.True(TeamplanFuncs.PreChecks(prj));
            // The three user fields are expected in this order, and the project is expected to be
            // mounted afterwards.
            Assert.Equal(new[] { "ProcoreProjectID", "ProcoreProjectNumber", "ProcoreCompanyID" }, prj.UserFields.Select(f => f.Name));
            Assert.True(prj.Mounted);
            // Keeps the view object so the second run can be checked to leave the same view in
            // place.
            BarChartView view = prj.CurrentView;
            Assert.Equal(new[] { 38 }, view.ProjectTree().GetProjectTreeSelection());

            // Running the checks again must not add the fields a second time, so the count stays
            // at 3.
            Assert.True(TeamplanFuncs.PreChecks(prj));
            Assert.Equal(3, prj.UserFields.Count);
            Assert.Same(view, prj.CurrentView);
        }
    }
}
