/*
 * Helpers that read task data from a Teamplan project and decide whether a locally built task
 * differs from its Procore counterpart. Task ids come from a TQL query run on the server.
 * Allocation ids are mapped through two shared lookups to resource ids. Tasks are sorted by order
 * string and numbered, and CompareKeyValues checks fields one by one, with tolerances for dates
 * and durations and an id mapping for resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teamplan;

using System.Net.Http;
using System.Net.Http.Headers;


namespace APPToProcore
{
    static partial class TeamplanFuncs
    {

        /// <summary>
        /// Returns the ParentID itself plus every task whose Parents list contains it. A null
        /// project gives an empty list; a query error is logged, not thrown, so the list returned
        /// may be empty or partial.
        /// </summary>
        internal static List<int> GetAstaBaselineTasks(Project Prj, Int64 ParentID)
        {
            List<int> L = new List<int>();
            if (Prj is null)
                return L;

            try
            {

                // m_Sb is a shared static builder, so it is cleared first to keep text from an
                // earlier query out of this one.
                m_Sb.Clear();

                // Get the relevant fields first
                m_Sb.Append(@"Select ");
                m_Sb.Append(@"Id ");
                m_Sb.Append(@" FROM TASKBASE");
                // Restrict to the subsumed tasks only. There is no point in syncing tasks that have been completely rolled up.
                m_Sb.Append(string.Format(@" WHERE Parents in ({0}) OR id = {1}", ParentID, ParentID));

                var RS = Prj.ExecuteTQL(m_Sb.ToString(), ppTqlQueryOption.ppNoExpansion, ppExecLocale.ppExecuteOnServer);
                // Each element of the TQL result set is cast to int.
                foreach (int id_ in RS)
                {
                    L.Add(id_);
                }


            }
            catch (Exception Ex)
            {
                LogInternal(@"Error in procedure GetAstaBaselineTasks", Ex.Message, MessageType.eError);

            }

            return L;
        }

        /// <summary>
        /// Returns -1 when obj is null, otherwise the count of the collection it holds.
        /// </summary>
        static int CountDynamic(dynamic obj)
        {
            ICollection collection = (ICollection)obj;

            if (collection == null)
                return -1;
            else
                return collection.Count;
        }

        /// <summary>
        /// Accepts either an array of allocation ids or a single id. Each id found in
        /// AllocSkillLookup is mapped to a skill level, then through ResourceSkillLookup to a
        /// resource id; ids missing from the first lookup are skipped. Example: if 12 maps to skill
        /// 3 and skill 3 to resource 500, input {12, 99} gives {500}.
        /// </summary>
        static long[] RestrictToPermRes(dynamic DVar)
        {
            List<long> LL = new List<long>();

            //Restrict to SCRUM SKILL levels
            if (DVar.GetType().IsArray)
            {
                foreach(int i in DVar)
                {
                    if (AllocSkillLookup.ContainsKey(i))
                        LL.Add(ResourceSkillLookup[AllocSkillLookup[i]]);
                }
            }
            else
            {
                if(AllocSkillLookup.ContainsKey(DVar))
                {
                    int sl = AllocSkillLookup[DVar];
                    LL.Add(ResourceSkillLookup[sl]);
                }
            }
            return LL.ToArray();
        }



    
        /// <summary>
        /// Splits the string on any non-digit and keeps only digit runs of nine or more characters,
        /// so "123456789.42.987654321" gives {123456789, 987654321}.
        /// </summary>
        static int[] ParseOrderString(string OrderString)
        {

            System.Text.StringBuilder SB = new StringBuilder();
            List<int> L = new List<int>();

            foreach (char C in OrderString)
            {
                if (char.IsDigit(C))
                    SB.Append(C);
                else
                {
                    if (SB.Length > 8)
                        L.Add(Convert.ToInt32(SB.ToString()));

                    if (SB.Length > 0)
                        SB.Clear();
                }

            }

            // Flushes the final run, which has no trailing separator to trigger the check inside
            // the loop.
            if (SB.Length > 8)
                L.Add(Convert.ToInt32(SB.ToString()));

            return L.ToArray();

        }

        /// <summary>
        /// Sorts the caller's list in place, so its order changes, then numbers rows from 1 in
        /// sorted order.
        /// </summary>
        internal static void AssignRowNumbers(List<Task_pc> Tasks)
        {
            //Sort by order string then assign drag and drop row numbers
            OrderStringSort SortOrder = new OrderStringSort();
            Tasks.Sort(SortOrder);

            int i = 1;
            foreach (Task_pc t in Tasks)
            {
                t.row_number_pc = i;
                i++;
            }
           
        }

        internal static double FormatDurationAsDecimalDays(Teamplan.RelativeTime RT)
        {
            // For example, 12 hours at 8 hours per day gives 1.5 days.
            return System.Math.Round(RT.Hours / HrsPerDay, 2);
        }

        /// <summary>
        /// Returns true at the first field that differs and false only when all match. Dates allow
        /// 15 minutes of drift and durations allow 0.175, but any percentage change counts. Names
        /// and notes are compared with backslashes removed.
        /// </summary>
        internal static bool CompareKeyValues(Task_pc PCTask, Task_pc AstaTask)
        {

            //Check dates for change
            if (DateDiff(AstaTask.Actual_Finish, PCTask.Actual_Finish))
                return true;

            if (DateDiff(AstaTask.Actual_Start, PCTask.Actual_Start))
                return true;

            if (DateDiff(AstaTask.Baseline_Start, PCTask.Baseline_Start))
                return true;

            if (DateDiff(AstaTask.Baseline_Finish, PCTask.Baseline_Finish))
                return true;

            if (DateDiff(AstaTask.Finish_Date, PCTask.Finish_Date))
                return true;

            if (DateDiff(AstaTask.Start_Date, PCTask.Start_Date))
                return true;

            // Percentages are fractions, e.g. 0.5 for 50%, so any difference counts.
            if (System.Math.Abs(AstaTask.Percentage - PCTask.Percentage) > 0)
                return true;

            if (System.Math.Abs(AstaTask.Schedule_Duration - PCTask.Schedule_Duration) > 0.175)   //Arbitrary 2hrs
                return true;

            if (!ResourcesMatch(AstaTask.Resource_ids, PCTask.Resource_ids))
                return true;

            if (AstaTask.WBS != PCTask.WBS)
                return true;

            if (AstaTask.Task_name.Replace(@"\", "") != PCTask.Task_name.Replace(@"\", ""))
                return true;

            if (AstaTask.Notes.Replace(@"\", "") != PCTask.Notes.Replace(@"\", ""))
                return true;

            if (AstaTask.activity_id_pc != PCTask.activity_id_pc)
                return true;

            if (AstaTask.row_number_pc != PCTask.row_number_pc)
                return true;

            return false;
        }

        /// <summary>
        /// A null date becomes DateTime.MinValue, so two nulls match, while a null against a real
        /// date counts as a change.
        /// </summary>
        internal static bool DateDiff(DateTime? DT1, DateTime? DT2)
        {

            if (DT1 == null)
                DT1 = DateTime.MinValue;

            if (DT2 == null)
                DT2 = DateTime.MinValue;

            if (System.Math.Abs((DT1.Value - DT2.Value).TotalMinutes) > 15)
                return true;
            else
                return false;

        }

 


        /// <summary>
        /// Null arrays are treated as empty. Matching is by position, so the same ids in a
        /// different order do not match.
        /// </summary>
        internal static bool ResourcesMatch(long[] Asta, long[] Procore)
        {
            if (Asta == null)
                Asta = new long[0];

            if (Procore == null)
                Procore = new long[0];


            //Check arrays first for equal resource counts
            if (Asta.Length != Procore.Length)
                return false;

            //Check the Ids
            //Mapping ids: dictionary with Key = Asta ToString and Value = procore to_string
            for (int i = 0; i < Asta.Length; i++)
            {
                string s = Asta[i].ToString();
                // An Asta id with no mapping counts as a mismatch.
                if (!AstaToProcoreIDs.ContainsKey(s))
                    return false;

                if (AstaToProcoreIDs[s] != Procore[i].ToString())
                    return false;
            }

            return true;
        }




    }
}
