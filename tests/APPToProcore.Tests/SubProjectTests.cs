/*
 * These tests drive the main window on a sample project to check how sub-project charts are
 * offered and chosen, and how OK refuses uploads that clash with an earlier export. Exported
 * writes the three UDFs onto a chart task, in the form the add-in stores after an export. Settled
 * waits for the project combo to catch up. Ok sets the chosen project, presses OK and reports
 * whether the upload went past its checks. Each test signs in inside Stand.OnUi and opens the form
 * again after changing ST.AllowSubProjectSelection or the sample.
 */
using System.Linq;
using System.Windows.Forms;
using Shared;
using Teamplan;
using Xunit;
using Application = Teamplan.Application;

namespace APPToProcore.Tests
{
    public class SubProjectTests
    {
        /// <summary>Marks a chart of the sample as exported before, as the add-in stores it.</summary>
        static void Exported(Project prj, int chart, long company, long project, string number)
        {
            // The Exists check lets this run again on the same project without adding a second
            // definition of a field.
            foreach (string f in new[] { "ProcoreProjectID", "ProcoreProjectNumber", "ProcoreCompanyID" })
                if (!prj.UserFields.Exists(u => u.Name == f)) prj.UserFields.Add(new UserField { Name = f, Type = 9 });
            // Single throws if the chart ID is missing from the sample or appears twice.
            var udfs = prj.Tasks.Single(t => t.ID == chart).UDFs;
            udfs["ProcoreCompanyID"] = company.ToString();
            udfs["ProcoreProjectID"] = project.ToString();
            udfs["ProcoreProjectNumber"] = number;
        }

        /// <summary>Waits until the projects combo lists the project and it is the one chosen.</summary>
        static void Settled(frmMain frm, long project)
        {
            // Both conditions are needed, because the chosen ID alone could match before the combo
            // has been filled with the project.
            Stand.WaitFor(() => ST.PC_ProjectID == project && Stand.Field<ComboBox>(frm, "cbo_Projects").Items.Cast<Project_pc>().Any(p => p.ProjectId == project));
        }

        /// <summary>Clicks OK with the given project chosen and tells whether the upload started.</summary>
        static bool Ok(frmMain frm, long project)
        {
            // The project is set straight in ST rather than picked in the combo.
            ST.PC_ProjectID = project;
            Stand.Field<Button>(frm, "btn_OK").PerformClick();
            // The resource sync message is taken to mean that the checks passed; when it is
            // absent, a refusal message stands in the log instead.
            return Stand.Text(frm.lsv_log).Contains("Synchronizing resources");
        }

        [Fact]
        public void ChartsAreRankedAndTheChoiceSetsTheChartAndItsExport()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                ST.AllowSubProjectSelection = true;
                Project prj = Stand.Sample();
                Exported(prj, 37, 8002, 9201, "SR-301");
                prj.CurrentView.ProjectTree().SetProjectTreeSelection(new[] { 42 });

                var frm = Stand.Open(new Application { ActiveProject = prj });
                var sub = Stand.Field<ComboBox>(frm, "cbo_SubProject");
                Assert.Equal(DrawMode.OwnerDrawFixed, sub.DrawMode);
                // Chart 37, which carries an export, is listed before chart 41, even though the
                // tree selection is 42.
                Assert.Equal(new[] { 37, 41 }, sub.Items.Cast<ExportIdentity>().Select(x => x.ProjectChartID));
                Assert.Equal(37, ST.Mirilio_ProjectID);
                // Opening the form leaves project 9101 chosen, not chart 37's stored 9201.
                Settled(frm, 9101);

                sub.SelectedIndex = 1;
                Assert.Equal(41, ST.Mirilio_ProjectID);
                // Chart 41 has no export, so choosing it keeps the current project.
                Assert.Equal(9101, ST.PC_ProjectID);

                sub.SelectedIndex = 0;
                Assert.Equal(37, ST.Mirilio_ProjectID);
                // Only choosing chart 37 again applies its stored export: project 9201 and company
                // 8002.
                Settled(frm, 9201);
                Assert.Equal(8002, ((Company)Stand.Field<ComboBox>(frm, "cbo_companies").SelectedItem).Id);
                frm.Close();
            });
        }

        [Fact]
        public void AChartExportedElsewhereOrNestedInAnExportIsNotUploaded()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                Project prj = Stand.Sample();
                Exported(prj, 37, 8001, 9101, "OF-101");
                var frm = Stand.Open(new Application { ActiveProject = prj });
                // Without sub-project selection, a clash is reported with the stored number and
                // ID.
                Assert.False(Ok(frm, 9102));
                Assert.Contains("This project was previously exported to a different Procore project | OF-101 : 9101", Stand.Text(frm.lsv_log));
                frm.Close();

                ST.AllowSubProjectSelection = true;
                frm = Stand.Open(new Application { ActiveProject = prj });
                Assert.False(Ok(frm, 9102));
                // With sub-project selection allowed, the same clash produces a different message.
                Assert.Contains("The selected project 9102 was previously exported to a different Procore project 9101", Stand.Text(frm.lsv_log));
                Stand.Field<ComboBox>(frm, "cbo_SubProject").SelectedIndex = 1;
                Assert.False(Ok(frm, 9102));
                // Index 1 is a chart inside exported chart 37, so it is refused as part of a
                // larger export.
                Assert.Contains("The selected sub project was previously exported as part of a larger project", Stand.Text(frm.lsv_log));
                frm.Close();

                // A fresh sample drops chart 37's export; chart 41 is marked instead, and the ST
                // setting from above still allows sub-project selection.
                prj = Stand.Sample();
                Exported(prj, 41, 8001, 9102, "WH-202");
                frm = Stand.Open(new Application { ActiveProject = prj });
                Stand.Field<ComboBox>(frm, "cbo_SubProject").SelectedIndex = 1;
                // With chart 41 exported, index 1 now holds chart 37.
                Assert.Equal(37, ST.Mirilio_ProjectID);
                // Chart 37 is refused because chart 41, nested in it, was exported on its own.
                Assert.False(Ok(frm, 9101));
                Assert.Contains("Part of this project was previously exported as an independent sub project", Stand.Text(frm.lsv_log));
                frm.Close();
            });
        }
    }
}
