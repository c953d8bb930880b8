using System;
using Teamplan;
using Shared;

namespace APPToProcore
{
    class BaselineManager
    {
        // method that sends the message to the logging class
        private static void LogInternal(string Message, string Details = "", MessageType mType = MessageType.eSeriousError)
        {
            LG.AddMsg(Message, Details, mType);
        }

        /// <summary>
        /// Ids below 1 are rejected at once. Otherwise this returns the opened baseline project, or
        /// null after logging the failure.
        /// </summary>
        internal static Teamplan.Project GetBaselineproject(int bslnid, Teamplan.Project Prj)
        {
            if (bslnid < 1) return null;

            Teamplan.Project BaselineProject = GetOpenBaseline(bslnid, Prj);
            //We get the basline project if it's opened

            if (BaselineProject == null)
            {
                try
                {
                    // The return value of OpenBaseline is not used; the open baselines are
                    // searched again to find the newly opened project.
                    Prj.OpenBaseline(bslnid, 1);
                    BaselineProject = GetOpenBaseline(bslnid, Prj);
                    //We get the basline project if it's opened
                }
                catch (Exception ex)
                {
                    // A failed open is logged here, and the null check below then logs a second,
                    // more general message.
                    LogInternal("Error in procedure GetBaselineproject", ex.Message, MessageType.eError);
                }
            }
            //No need to open the baseline if we already have it opened.
            if (BaselineProject == null)
            {
                //An intrnal error to the get baseline proect
                LogInternal("Failed to open Baseline", bslnid.ToString());
                return null;
            }
            else return BaselineProject;

        }


        //This subroutine checks al the openend baselines and returns a baseline
        private static Teamplan.Project GetOpenBaseline(long ReqId, Teamplan.Project Prj)
        {
            string bPathname = "";

            // If no summary matches, the id stays -1 and the path stays empty, so only projects
            // without a file name can be compared, and only by server id.
            long ServProjID = -1;

            foreach (Teamplan.BaselineSummary baseln in Prj.BaselineSummaries)
            {
                if (baseln.BaselineId == ReqId)
                {
                    bPathname = baseln.Pathname;
                    // For a baseline, this returns a pathname to a temporary file.

                    ServProjID = baseln.BaselineProjectId;
                    break;
                }
            }

            Teamplan.Project bslnPrj = null;

            // BslnProjects is indexed from 1, so the loop runs from 1 to Count inclusive.
            for (var i = 1; i <= Prj.BslnProjects.Count; i++)
            {
                bslnPrj = Prj.BslnProjects.Item(i);

                if (bslnPrj.FileName != "")   // If this baseline has been upgraded, then
                {                                                     // we can detect it using the temporary path and filename.
                    if (bslnPrj.FileName == bPathname)                // This protects against the scenario where two or
                        return bslnPrj;                               // more baselines have the same ServerProjectID.
                }
                else                                                  // This baseline has not been upgraded yet, so we MAY need
                {                                                     // to detect it using its ServerProjectID.
                    if (bslnPrj.ServerProjectID == ServProjID)        // ASSUMPTION: We will use this test SECOND to maximize
                        return bslnPrj;                               // the likelihood of a successful result when there are
                                                                      // multiple baselines that have the same ServerProjectID.
                }
            }

            return null;

        }

    }
}
