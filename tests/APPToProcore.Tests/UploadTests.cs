/*
 * These tests upload the sample schedule through the main window and then read the server back
 * with Rest to check what arrived. Upload opens the window, presses OK, waits for "Update
 * complete" and returns the log text. Remote lists project 9101's tasks, keyed by Source_uid. A
 * first upload must add everything. After a task is edited and another removed, a second upload
 * must send only those two changes. A task changed directly on the server must then make the next
 * run report an error while leaving OK usable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Shared;
using Teamplan;
using Xunit;
using Application = Teamplan.Application;

namespace APPToProcore.Tests
{
    public class UploadTests
    {
        /// <summary>Opens the main window on the project, clicks OK and waits for the upload to end.</summary>
        static string Upload(Project prj)
        {
            var frm = Stand.Open(new Application { ActiveProject = prj });
            Stand.Field<Button>(frm, "btn_OK").PerformClick();
            Stand.WaitFor(() => Stand.Text(frm.lsv_log).Contains("Update complete"));
            string log = Stand.Text(frm.lsv_log);
            frm.Close();
            return log;
        }

        static Dictionary<string, Task_pc> Remote()
        {
            // ToDictionary throws on a repeated Source_uid, so this also checks that each task was
            // uploaded once.
            return Stand.Run(() => Rest.ListTasks(9101)).ToDictionary(t => t.Source_uid);
        }

        [Fact]
        public void OkUploadsTheScheduleThenOnlyWhatChanged()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                Project prj = Stand.Sample();

                // Progress is fractional in the sample, and this culture writes a decimal comma.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                string log;
                // The finally block restores the culture even if the upload throws.
                try { log = Upload(prj); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                // The 8 additions are tasks 37 to 44.
                Assert.Contains("Performing 8 additions and 0 updates", log);
                // The file is loaded again from disk, proving the chart's ProcoreProjectID was
                // saved and not only held in memory.
                Assert.Equal("9101", Project.Load(prj.FileName).Tasks.Single(t => t.ID == 37).UDFs["ProcoreProjectID"]);
                var remote = Remote();
                Assert.Equal(new[] { "37", "38", "39", "40", "41", "42", "43", "44" }, remote.Values.OrderBy(t => t.row_number_pc).Select(t => t.Source_uid));
                foreach (ExpandedTask t in prj.Tasks)
                    Assert.Equal(t.Parent == 0 ? (long?)null : remote[t.Parent.ToString()].id, remote[t.ID.ToString()].Parent_id);
                var resources = Stand.Run(() => Rest.ListResources(9101));
                Assert.Equal(new[] { "50", "51" }, resources.Select(r => r.source_uid).OrderBy(s => s));
                // Task 43 must carry the ids of both uploaded resources.
                Assert.Equal(resources.Select(r => r.Resource_id_pc).OrderBy(i => i), remote["43"].Resource_ids.OrderBy(i => i));

                ExpandedTask partitions = prj.Tasks.Single(t => t.ID == 43);
                partitions.Finish = partitions.Finish.AddDays(2);
                // Moving 43's finish by two days and removing 44 should give exactly 1 update and
                // 1 deletion.
                prj.Tasks.RemoveAll(t => t.ID == 44);

                log = Upload(prj);
                Assert.Contains("Performing 0 additions and 1 updates", log);
                Assert.Contains("Deleting 1 activities", log);
                remote = Remote();
                Assert.False(remote.ContainsKey("44"));
                Assert.Equal(partitions.Finish, remote["43"].Finish_Date);
                // The second upload must not add the two resources again.
                Assert.Equal(2, Stand.Run(() => Rest.ListResources(9101)).Count);
                // Task 42's progress was written under the decimal-comma culture and still reads
                // back as 0.4.
                Assert.Equal(0.4, remote["42"].Percentage);

                // A remote task without notes makes the comparison fail: the error is shown and OK
                // can be pressed again.
                using (var web = new WebClient())
                {
                    web.Headers["Authorization"] = "Bearer " + Rest.Token;
                    // This call sets the notes directly on the server, going around the add-in.
                    web.UploadString(stand.Url + "rest/v1.0/tasks/sync", "PATCH", "{\"project_id\":9101,\"updates\":[{\"source_uid\":\"43\",\"notes\":null}]}");
                }
                var frm = Stand.Open(new Application { ActiveProject = prj });
                Stand.Field<Button>(frm, "btn_OK").PerformClick();
                Stand.WaitFor(() => Stand.Text(frm.lsv_log).Contains("Error in procedure UpdateProject"));
                Assert.True(Stand.Field<Button>(frm, "btn_OK").Enabled);
                frm.Close();
            });
        }
    }
}
