/*
 * Reads one task and all its descendants from a Teamplan project with a single TQL query and turns
 * each returned row into a Task_pc. The rows are read by position, so the column order in the
 * query text and the index order in the loop must match exactly. The query runs inside a project
 * transaction, which is ended once the rows and the hours-per-day value are fetched. Text fields
 * are passed through JSONCleaner, a full outline path is built for each task, and row numbers are
 * assigned after all rows are collected. On any exception the error is logged, an open transaction
 * is abandoned, and the rows gathered so far are returned.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using Calendar = Teamplan.Calendar;

namespace APPToProcore
{
    internal static partial class TeamplanFuncs
    {
        internal static List<Task_pc> GetAstaProjectTasks(Teamplan.Project Prj, long ParentID)
        {
            // The transaction stays open across both the query and the calendar lookup below, and
            // is ended only after both have run.
            Prj.StartTransaction("Reading for Procroe");
            List<Task_pc> tp = new List<Task_pc>();

            try
            {
                // m_Sb is a shared builder, so it is cleared first to keep text from any earlier
                // query out of this one.
                m_Sb.Clear();

                // Each column's position here is the index the loop reads it from. Adding,
                // removing or reordering a column needs the same change in the loop below.
                m_Sb.Append("Select ");
                m_Sb.Append("Id ");
                m_Sb.Append(",UniqueTaskID ");
                m_Sb.Append(",ActualFinish ");
                m_Sb.Append(",ActualStart ");
                m_Sb.Append(",FORMULA('(Task[~CB].Finish)') ");//                                      - Baseline Finish Date
                m_Sb.Append(",FORMULA('(Task[~CB].Start)') ");//                                      - Baseline Start Date
                m_Sb.Append(",critical");
                m_Sb.Append(",Finish");
                m_Sb.Append(",FORMULA('(Task.FinishVariance(CB))')");//                               - Finish Variance
                m_Sb.Append(",FORMULA('(int(Task.Type))')");
                m_Sb.Append(",ETask");
                m_Sb.Append(",BarAndTaskName");
                m_Sb.Append(",Allocations");
                m_Sb.Append(",TaskOrderString");
                m_Sb.Append(",Duration");
                m_Sb.Append(",Start");
                m_Sb.Append(",FORMULA('(Task.StartVariance(CB))')");//                        - Start  Variance
                m_Sb.Append(",HierarchyLevel");
                m_Sb.Append(",Pathname");
                m_Sb.Append(",OverallPercentComplete");
                m_Sb.Append(",wbsName");
                m_Sb.Append(",Notes");
                m_Sb.Append(" FROM TASKBASE");

                // ParentID is used twice. For example, 101 gives " WHERE Parents in (101) OR id =
                // 101", which matches the task itself and every task below it.
                m_Sb.Append(string.Format(" WHERE Parents in ({0}) OR id = {1}", ParentID, ParentID));

                dynamic v = Prj.ExecuteTQL(m_Sb.ToString(), Teamplan.ppTqlQueryOption.ppNoExpansion, Teamplan.ppExecLocale.ppExecuteOnServer);

                // One day in the project's default calendar is read while the transaction is still
                // open, and its hours are stored in the shared HrsPerDay field.
                HrsPerDay = Prj.DurationFromStringWithCalendar("1d", Prj.CurrentDefaultCalendar).Hours;

                if (Prj.TransactionInProgress())
                    Prj.EndTransaction();

                LogInternal("Analyzing task data", DateTime.Now.ToLongTimeString(), MessageType.eInformation);
               
                // The progress bar is sized to the number of result rows before any row is
                // processed.
                Shared.LG.SetProgressBarSetSize(CountDynamic(v));

                //----------------------------------------------------------------------------------

                int Count = 0;

                foreach (var J in v)
                {
                    Shared.LG.IncrementProgressBar();

                    Task_pc row = new Task_pc();

                    #region - Row Values - 

                    // Count is reset for each row, and every field consumes the next column index.
                    // Id becomes Source_uid and UniqueTaskID becomes activity_id_pc.
                    Count = 0; row.Source_uid = J[Count++].ToString();
                    row.activity_id_pc = J[Count++].ToString();//                    - String, >=1 / unique per project, eg. 126 or project_task_id
                    // The actual dates are tested with IsDBNull, while the baseline dates below
                    // are only tested for null.
                    if (Convert.IsDBNull(J[Count]) == false) row.Actual_Finish = J[Count]; Count++;//                                        - '2016-12-01'
                    if (Convert.IsDBNull(J[Count]) == false) row.Actual_Start = J[Count]; Count++;//                                         - '2016-12-01'
                    if (J[Count] != null) row.Baseline_Finish = J[Count]; Count++;//                                      - Baseline Finish Date
                    if (J[Count] != null) row.Baseline_Start = J[Count]; Count++;//                                       - Baseline Start Date
                    row.Critical_path = J[Count++];
                    row.Finish_Date = J[Count++]; //                     - '2016-12-01'
                    if (J[Count] != null) row.Finish_variance = FormatDurationAsDecimalDays(J[Count]); Count++;//                            - Finish Variance
                    // The task type is cast to int in the query. 2 marks a milestone, and 3 or 4
                    // marks a task with children.
                    int n = J[Count++];
                    row.Has_children = (n == 3 || n == 4); //                                                      - Task Has Children
                    row.Milestone = n == 2; //                                                      - Milestone Task
                    // Parent_id is filled from the ETask column.
                    row.Parent_id = J[Count++];  //                - '101'                                   - Id of Parent Task
                    // The raw name is kept in s because the outline path below is built from the
                    // uncleaned name.
                    string s = J[Count++];
                    row.name = JSONCleaner.Clean(s);
                    row.Task_name = row.name;//                      - 'Site Work'

                    if (J[Count] != null) row.Resource_ids = RestrictToPermRes(J[Count]); Count++; //-> Restict to PRoject Permitted Resources( PermittedResources),,,,    - Can Assign User IDs

                    row.OrderArray = ParseOrderString(J[Count++]);
                    if (J[Count] != null) row.Schedule_Duration = FormatDurationAsDecimalDays(J[Count]); Count++;//       - '1'
                    if (J[Count] != null) row.Start_Date = J[Count]; Count++;//                       - '2016-12-01'
                    if (J[Count] != null) row.Start_variance = FormatDurationAsDecimalDays(J[Count]); Count++; //                          - Start  Variance
                    row.HierarchyLevel = J[Count++]; //                            - Task Hierarchy Level
                    // For example, Pathname "\Phase 1\Site" and name "Grading" give "Phase
                    // 1\Site\Grading". An empty Pathname gives just "Grading". Cleaning is applied
                    // only after the path is joined.
                    string p = J[Count++];
                    if (p.StartsWith("\\")) p = p.Remove(0, 1);
                    if (p.Length > 0) p = p + "\\";
                    p = p + s;
                    p = JSONCleaner.Clean(p);
                    row.full_outline_path = p;
                    row.Percentage = J[Count++];/*                                */ /*  0 = "0"     &            50% = .5     &           100% = 1*/
                    row.WBS = J[Count++];
                    row.Notes = JSONCleaner.Clean(J[Count++]);//Notes

                    tp.Add(row);
                    #endregion
                }

                Shared.LG.SetProgressBarComplete();

                // Row numbers are assigned only after every row is in the list.
                AssignRowNumbers(tp);

            }
            catch (Exception e)
            {
                LogInternal("Error in procedure GetAstaProjectResources", e.Message, MessageType.eError);
                // The progress bar is not completed on this path. Any rows added before the
                // failure are still returned.
                if (Prj.TransactionInProgress())
                    Prj.AbandonTransaction();
            }
            return tp;
        }
    }
}
