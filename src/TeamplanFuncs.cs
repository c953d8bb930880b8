/*
 * Makes sure a project has three string user fields on expanded tasks before a Procore sync, and
 * keeps a lookup from source IDs to Procore IDs. PreChecks calls AssertUDFs, which checks each
 * field through AssertUDF and UDFExists and creates missing ones with CreateUDF. Creating a field
 * requires the project to be dismounted, so AssertUDFs then remounts it, reopens the saved view
 * and restores the project tree selection. The ID map is filled from resource and task lists
 * through AddProcoreIdToMap and read with GetProcoreId. ClearProcoreIdToMap and
 * DisposeExternalRefs empty the shared static collections.
 */
using System;
using System.Collections.Generic;
using Teamplan;
using Shared;


namespace APPToProcore
{
    internal static partial class TeamplanFuncs
    {
        /// <summary>
        /// These are the field names AssertUDFs checks for and creates when absent, all as strings
        /// on expanded tasks.
        /// </summary>
        private const string ProjectIDUDFName = "ProcoreProjectID";
        private const string ProcoreDisplayUDFName = "ProcoreProjectNumber";
        private const string CompanyIDUDFName = "ProcoreCompanyID";

        public static void DisposeExternalRefs()
        {
            ResourceSkillLookup.Clear();
        }

        /// <summary>
        /// Returns false for a null project, or when any of the three fields is missing and could
        /// not be created. In that case a serious error is logged before returning.
        /// </summary>
        public static bool PreChecks(Project Prj)
        {
            if (Prj == null)
                return false;

            bool ReturnResult = true;
            if (!AssertUDFs(Prj))
                ReturnResult = false;
            if (!ReturnResult)
                LogInternal("Project does not meet requirements", "Unable to proceed");
            dynamic UsersWithOpenBaselines = Prj.ListUsersWhoHaveBaselineOpen(Prj.CurrentBaselineId);
            return ReturnResult;
        }

        /// <summary>
        /// Severity defaults to eSeriousError, so callers pass a lower MessageType for information,
        /// change or ordinary error messages.
        /// </summary>
        private static void LogInternal(string Message, string Details = "", MessageType mType = MessageType.eSeriousError)
        {
            LG.AddMsg(Message, Details, mType);
        }

        public static void ClearProcoreIdToMap()
        {
            AstaToProcoreIDs.Clear();
        }

        /// <summary>
        /// A repeated key is ignored, so the first Procore ID recorded for a source ID is kept. For
        /// example, adding "A"-&gt;"5" and then "A"-&gt;"9" leaves "5".
        /// </summary>
        public static void AddProcoreIdToMap(string MirilioID, string ProcoreID)
        {
            if (AstaToProcoreIDs.ContainsKey(MirilioID))
                return;
            AstaToProcoreIDs.Add(MirilioID, ProcoreID);
        }

        public static string GetProcoreId(string MirilioId)
        {
            // An unknown ID yields an empty string instead of an exception, so callers must test
            // for empty.
            return !AstaToProcoreIDs.ContainsKey(MirilioId) ? string.Empty : AstaToProcoreIDs[MirilioId];
        }
        public static void ProcoreIDMap_AddResources(List<Resource_pc> PCResources)
        {
            // Numeric Procore IDs are stored as strings, so resources and tasks share one
            // string-keyed map. A task whose source uid matches a resource's keeps the resource's
            // ID, because the first entry wins.
            foreach (Resource_pc resource in PCResources)
                AddProcoreIdToMap(resource.source_uid, resource.Resource_id_pc.ToString());
        }
        internal static void ProcoreIDMap_AddTasks(List<Task_pc> PCTasks)
        {
            foreach (Task_pc task in PCTasks)
                AddProcoreIdToMap(task.Source_uid, task.id.ToString());
        }

        /// <summary>
        /// All three fields are tried even after one fails. Mounted is passed by ref, so the
        /// project is dismounted at most once across the three calls. The result is true only if
        /// every field existed or was created and no exception was thrown.
        /// </summary>
        private static bool AssertUDFs(Project Prj)
        {
            int CurrentViewId = Prj.CurrentView.Definition.ID;//need to remount Mirilio afterwards to prevent project resave
            Teamplan.BarChartView CurrentView = Prj.CurrentView as Teamplan.BarChartView;
            if (CurrentView == null)
                return false;

            Teamplan.ProjectTree PjtTree = CurrentView.ProjectTree();
            // The selection is read while still mounted so it can be restored after a dismount.
            int[] SelPjt = PjtTree.GetProjectTreeSelection();
            bool Mounted = true;
            bool ReturnResult;
            var UDFsExisted = true;
            try
            {
                ReturnResult = AssertUDF(Prj, Teamplan.ppObjectType.ppExpandedTask, ppUDFFieldType.ppString, ProjectIDUDFName, ref Mounted);
                if (!ReturnResult)
                    UDFsExisted = false;
                ReturnResult = AssertUDF(Prj, Teamplan.ppObjectType.ppExpandedTask, ppUDFFieldType.ppString, ProcoreDisplayUDFName, ref Mounted);
                if (!ReturnResult)
                    UDFsExisted = false;
                ReturnResult = AssertUDF(Prj, Teamplan.ppObjectType.ppExpandedTask, ppUDFFieldType.ppString, CompanyIDUDFName, ref Mounted);
                if (!ReturnResult)
                    UDFsExisted = false;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AssertUDFs", ex.Message, MessageType.eError);
                UDFsExisted = false;
            }

            // remount Mirilio
            if (!Mounted)
            {
                // After remounting, the saved view is reopened by its ID. If the current view is
                // then not a bar chart view, the selection is not restored, but the field result
                // is still returned.
                Prj.Mount();
                CurrentView = Prj.ObjectFromID(CurrentViewId).Open(37);//37==ppGanttView
                CurrentView = Prj.CurrentView as Teamplan.BarChartView;
                if (CurrentView == null)
                    return UDFsExisted;
                PjtTree = CurrentView.ProjectTree();
                PjtTree.SetProjectTreeSelection(SelPjt);
            }
            return UDFsExisted;
        }

        /// <summary>
        /// The project is dismounted only before the first field that must be created, and Mounted
        /// is cleared so AssertUDFs knows to remount. When the field already exists, nothing is
        /// dismounted.
        /// </summary>
        private static bool AssertUDF(Project Prj, Teamplan.ppObjectType ObjType, ppUDFFieldType DataType, string Name, ref bool Mounted)
        {
            bool ReturnResult = true;

            if (!UDFExists(Prj, Name, ObjType))
            {
                if (Mounted)
                {
                    Prj.Dismount();
                    Mounted = false;
                }
                ReturnResult = CreateUDF(Prj, Name, DataType, ObjType);
                if (!ReturnResult)
                    LogInternal("Failed to create  UDF", Name, MessageType.eError);
            }
            return ReturnResult;
        }

        private static bool CreateUDF(Project Proj, string UDFName, ppUDFFieldType udftype, Teamplan.ppObjectType udfObjectType)
        {
            // A non-local project returns false here without a log entry of its own. AssertUDF
            // then logs the creation failure.
            if (!Proj.IsLocalProject)
                return false;
            try
            {
                //Lit simply won't have working UDFs without SDM file updated on a non-local project, so don't support this scenario at the moment.
                switch (udftype)
                {
                    case ppUDFFieldType.ppBool:
                        {
                            Proj.AddBoolUDF(udfObjectType, UDFName);
                            LogInternal("Added boolean UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    case ppUDFFieldType.ppDate:
                        {
                            Proj.AddDateUDF(udfObjectType, UDFName);
                            LogInternal("Added date UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    case ppUDFFieldType.ppFloat:
                        {
                            Proj.AddFloatingUDF(udfObjectType, UDFName);
                            LogInternal("Added float UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    case ppUDFFieldType.ppInteger:
                        {
                            Proj.AddIntegerUDF(udfObjectType, UDFName);
                            LogInternal("Added integer UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    case ppUDFFieldType.ppString:
                        {
                            // String fields are created with a length of 255.
                            Proj.AddStringUDF(udfObjectType, UDFName, 255);
                            LogInternal("Added string UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    case ppUDFFieldType.ppDuration:
                        {
                            Proj.AddDurationUDF(udfObjectType, UDFName);
                            LogInternal("Added duration UDF", UDFName, MessageType.eChange);
                            break;
                        }
                    default:
                        {
                            // Any other field type is reported as not created.
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                // An exception while adding a field is logged, and the field counts as not created.
                LogInternal("Error in procedure CreateUDF", ex.Message, MessageType.eError);
                return false;
            }

            return true;
        }

        private static bool UDFExists(Project Proj, string udfname, Teamplan.ppObjectType TOT)
        {
            // The array from ListOfUDFs is walked two elements at a time, so only even indexes are
            // compared as names. For an array with upper bound 5, indexes 0, 2 and 4 are checked.
            dynamic UDFs = Proj.ListOfUDFs(TOT);
            for (int I = 0; I <= UDFs.GetUpperBound(0); I += 2)
            {
                if ((string)UDFs[I] == udfname) return true;
            }
            // The missing field is logged only as information. For a non-local project, the
            // message asks for an enterprise administrator, since CreateUDF will not add the field
            // there.
            if (Proj.IsLocalProject)
                LogInternal("Could not find expected user field", udfname, MessageType.eInformation);
            else
                LogInternal("Could not find expected user field " + udfname, "Please ask your enterprise administrator to create the user field.", MessageType.eInformation);
            return false;
        }
    }
}
