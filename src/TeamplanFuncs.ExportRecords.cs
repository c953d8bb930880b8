/*
 * Reads earlier export links from the project with a TQL query, writes the current Procore
 * company, project and number onto the summary task, and matches baseline task IDs against live
 * and Procore task lists by Source_uid. Any error is logged through LogInternal and ends the
 * method, returning the empty or partial list or false. The static fields at the end hold state
 * shared across the partial class.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Teamplan;

namespace APPToProcore
{
    internal static partial class TeamplanFuncs
    {
        #region Get Baseline & Project Details
        
        internal static List<ExportIdentity> GetAllPreviousExportRecords(Project Prj)
        {
            List<ExportIdentity> AllPreviousRecords = new List<ExportIdentity>();

            try
            {

                // The reads below use positions 0 to 5 of each row, so this column order must stay
                // as it is. Rows are kept if they are projects or already carry a company ID.
                string sSql = "select ExpandedTask.ID,ExpandedTask.BarandTaskName, ExpandedTask.\"ProcoreCompanyID\" , ExpandedTask.\"ProcoreProjectID\", TaskOrderString , \"ProcoreProjectNumber\" from ExpandedTask where isProject = 'true' OR ExpandedTask.\"ProcoreCompanyID\" <> ''";

                dynamic temp = Prj.ExecuteTQL(sSql, ppTqlQueryOption.ppNoExpansion, ppExecLocale.ppExecuteOnServer);

                foreach (dynamic item in temp)
                {
                    ExportIdentity _record = new ExportIdentity
                    {
                        ProjectChartID = item[0],
                        ProjectChartName = item[1],
                    };

                    string astacompanyID = item[2];
                    // A blank ID leaves ProcoreCompanyid at its default. A non-numeric value
                    // throws, which jumps to the catch and stops reading further rows.
                    if (!string.IsNullOrWhiteSpace(astacompanyID)) _record.ProcoreCompanyid = Convert.ToInt64(astacompanyID);

                    string astaprojectID = Convert.ToString(item[3]);
                    if (!string.IsNullOrWhiteSpace(astaprojectID)) _record.ProcoreProjectID = Convert.ToInt64(astaprojectID);

                    _record.TaskOrderString = item[4].ToString();


                    _record.ProcoreProjectNumber = item[5].ToString();
                    AllPreviousRecords.Add(_record);
                }
            }
            catch (Exception ex)
            {
                LogInternal($"Error in procedure GetAllPreviousExportRecords", ex.Message, MessageType.eError);
            }

            // After an error this holds only the rows read before it.
            return AllPreviousRecords;
        }

        internal static bool StoreProcoreProjectDetailsAgainstSummary(Project Prj)
        {
            try
            {
                // The summary task is looked up by ST.Mirilio_ProjectID, so ST must be filled
                // before this call.
                ExpandedTask summaryTask = Prj.ObjectFromID(ST.Mirilio_ProjectID);

                summaryTask.SetUDF(ProcoreDisplayUDFName, ST.PC_ProjectNumber);
                summaryTask.SetUDF(CompanyIDUDFName, ST.PC_CompanyID.ToString());
                summaryTask.SetUDF(ProjectIDUDFName, ST.PC_ProjectID.ToString());
                // Saving after all three UDFs are set keeps the writes together. Any throw,
                // including from Save, logs and returns false.
                Prj.Save();
                return true;
            }
            catch (Exception ex)
            {
                LogInternal($"Error in procedure StoreProcoreProjectDetailsAgainstSummary", ex.Message, MessageType.eError);
                return false;
            }
        }

        #endregion


        #region Process Comparisons of Tasks


        internal static List<int> FindBaselineIDsMissingFromLive(List<int> BaselineIds, List<Task_pc> ProjectTasks)
        {
            List<int> MissingTasks = new List<int>();

            // One probe object is reused for every ID, with only Source_uid set. The match
            // therefore depends on how Task_pc defines equality.
            Task_pc t = new Task_pc();

            foreach (int BL in BaselineIds)
            {
                t.Source_uid = BL.ToString();

                if (!ProjectTasks.Contains(t)) MissingTasks.Add(BL);
            }

            return MissingTasks;
        }

        internal static List<Task_pc> FindMissingfromAstaInProcore(List<int> MissingFromAsta, List<Task_pc> ProcoreTasks)
        {
            List<Task_pc> ProcoreMissingTasks = new List<Task_pc>();

            foreach (int AstaID in MissingFromAsta)
            {
                // The first task whose Source_uid equals the ID's string wins. For example, IDs
                // [5,7] with only "5" present in Procore return one task, and 7 is skipped.
                Task_pc procoreTask = ProcoreTasks.Find(x => x.Source_uid == AstaID.ToString());

                if (procoreTask != null) ProcoreMissingTasks.Add(procoreTask);
            }

            return ProcoreMissingTasks;
        }

        #endregion

        private static StringBuilder m_Sb = new StringBuilder();
        /// <summary>
        /// This is a hours-per-day figure, starting at 8.
        /// </summary>
        private static double HrsPerDay = 8;




        internal static Dictionary<int, int> ResourceSkillLookup = new Dictionary<int, int>();
        internal static Dictionary<int, int> AllocSkillLookup = new Dictionary<int, int>();

        internal static Dictionary<string, string> AstaToProcoreIDs = new Dictionary<string, string>();
    }
}
