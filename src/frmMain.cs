/*
 * Runs the main window of a Powerproject add-on that exports the open project's resources and
 * tasks to a Procore project. The constructor binds the form's log list, progress bar and status
 * label to the shared logger. On load, the form restores its position and runs pre-checks. It then
 * picks a default export target from earlier export records and, without awaiting, fetches
 * companies over REST to fill the combos. The combo handlers write the chosen company, project and
 * chart ids into Shared.ST, which the OK handler checks before UpdateProject reads them to add,
 * update and delete tasks remotely.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Teamplan;
using static APPToProcore.Logging;

namespace APPToProcore
{
    public partial class frmMain : Form
    {
        #region Form constructor and loader 


        /// <summary>
        /// The project last seen as active in the host. ProjectReferenceHasChanged sets it, and
        /// frmMain_Load needs it set before PreChecks and ResolveProjectsList use it.
        /// </summary>
        Project tpPrj = null;

        /// <summary>
        /// The host application passed to the constructor. Its ActiveProject is the source for
        /// tpPrj.
        /// </summary>
        Teamplan.Application tpApp = null;

        /// <summary>
        /// Set while ResolveProjectsList fills the combos. While it is set, the three selection
        /// handlers return at once instead of rewriting the shared ids.
        /// </summary>
        private bool m_suppressEvents = false;

        /// <summary>
        /// Holds the result of TeamplanFuncs.PreChecks from load. cbo_Projects_SelectedIndexChanged
        /// copies it into btn_OK.Enabled, so a failed check keeps OK off whatever project is
        /// picked.
        /// </summary>
        private bool m_preChecksPassed = false;

        public frmMain(Teamplan.Application App)
        {
            // InitializeComponent must come first because SetupLogging hands the controls it
            // creates to the logger.
            InitializeComponent();
            tpApp = App;
            SetupLogging();

            // The log is cleared only once the logger has been given this form's controls.
            Shared.LG.ClearLog();
        }


        /// <summary>
        /// Every message goes to the shared logger through here. A call with no type is logged as
        /// eSeriousError, so informational calls must pass their type.
        /// </summary>
        private void LogInternal(string Message, string Details = "", MessageType mType = MessageType.eSeriousError)
        {

            Shared.LG.AddMsg(Message, Details, mType);

        }


        /// <summary>
        /// Syncs tpPrj with the host's active project and reports whether it changed. It returns
        /// false when the app or the active project is missing (both logged) or when the same
        /// project is still active. It returns true on the first call or when another project is
        /// active. The parameter hides the field of the same name.
        /// </summary>
        private bool ProjectReferenceHasChanged(Teamplan.Application tpApp)
        {
            if (tpApp == null)
            {
                LogInternal("Application not initialized");
                return false;
            }

            if (tpApp.ActiveProject == null)
            {
                LogInternal("Please Open a project before running this addon");
                return false;
            }

            if (tpPrj == null)
            {
                tpPrj = tpApp.ActiveProject;
                LogInternal("Selected project", tpPrj.Name, MessageType.eInformation);
                return true;
            }

            if (tpApp.ActiveProject != tpPrj)
            {
                tpPrj = tpApp.ActiveProject;

                LogInternal("Project changed to ", tpPrj.Name, MessageType.eInformation);

                return true;
            }
            return false;
        }






        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            Shared.ST.FrmMainSize = this.Size;
            Shared.ST.FrmMainLocation = this.Location;
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            RestoreLastPosition();
            Text = string.Format("{0}     v{1}", "Powerproject Integration with Procore", GetPartialVersionNumber());
            // The result is ignored because the call is made only to set tpPrj, which the
            // pre-checks and ResolveProjectsList below need.
            ProjectReferenceHasChanged(tpApp);

            // While the URL setting still equals this fixed address, the settings dialog opens
            // before any REST call is made from this method.
            if (Shared.ST.URL == "https://example.procore.com/" )
            {
                SettingsDialog Dlg = new SettingsDialog();
                Dlg.ShowDialog();
            }

            SetSelectorVisability();
            // The result is kept, not just applied to OK here, because each later project pick
            // re-enables OK from it.
            m_preChecksPassed = TeamplanFuncs.PreChecks(tpPrj);
            if (!m_preChecksPassed) btn_OK.Enabled = false;

            // Events are suppressed while ResolveProjectsList fills the combos so their change
            // handlers do not overwrite the ids it restores. The flag is cleared before
            // GetProjectsAndCompanies, which is not awaited and fills the combos only after its
            // requests answer, so those combos fire their handlers normally even when an answer
            // is already complete at the first await.
            m_suppressEvents = true;
            ResolveProjectsList();
            m_suppressEvents = false;
            GetProjectsAndCompanies();
        }



        #endregion

        #region Form Support




        /// <summary>
        /// Points the logger at this form: list output goes to lsv_log, progress to PB1 and status
        /// text to lbl_Status, with AppVisible turned on.
        /// </summary>
        private void SetupLogging()
        {
            Logging.LogSettings LS = new LogSettings();

            LS.AppVisible = true;
            LS.ListViewOutputControl = lsv_log;
            LS.PBar = PB1;
            LS.StatusLabelControl = lbl_Status;

            Shared.LG.SetupLogging(LS);

            System.Windows.Forms.Application.DoEvents(); // ensure no pending events refer to old logger
        }


        /// <summary>
        /// Builds the Major-Minor-Build text for the caption and drops the revision. If reading the
        /// assembly throws, an empty string is returned so the caption still forms.
        /// </summary>
        private string GetPartialVersionNumber()
        {
            try
            {
                Version ExecutingAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                return ExecutingAssemblyVersion.Major.ToString() + "-" + ExecutingAssemblyVersion.Minor.ToString() + "-" + ExecutingAssemblyVersion.Build.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Returns the assembly's simple name, or the fixed fallback text if reading it throws.
        /// </summary>
        private string GetAddonName()
        {
            try
            {
                AssemblyName ExecutingAssemblyName = Assembly.GetExecutingAssembly().GetName();
                return ExecutingAssemblyName.Name;
            }
            catch (Exception)
            {
                return "Default Name";
            }
        }


        /// <summary>
        /// Applies the saved size and location. If under 30% of the window is then visible, it
        /// moves the window 50 pixels inside the top-left corner of the working area of the screen
        /// it overlaps most. When it overlaps no screen at all, the first screen is used.
        /// </summary>
        private void RestoreLastPosition()
        {
            this.Size = Shared.ST.FrmMainSize;
            this.Location = Shared.ST.FrmMainLocation;

            int scrnum = 0;
            if (!IsOnScreen(this, 0.3, out scrnum))
            {
                Screen scr = Screen.AllScreens[scrnum];
                Location = new Point(scr.WorkingArea.Left + 50, scr.WorkingArea.Top + 50);
            }

        }


        /// <summary>
        /// Sums the control's overlap with each screen's working area and compares that total with
        /// the given share of the control's own area. ScreenNumber gets the screen with the largest
        /// single overlap. Example: a 1000x600 form with a 400x600 strip visible has 240000 of
        /// 600000 pixels on screen, which is 40%, so with 0.3 it passes.
        /// </summary>
        public bool IsOnScreen(Control cntrl, double MinPercentOnScreen, out int ScreenNumber)
        {
            double totalOverlappedArea = 0;
            double largestOverlappedArea = 0;

            ScreenNumber = Screen.AllScreens.GetLowerBound(0);  // default to first screen
            Rectangle FormBounds = new Rectangle(cntrl.Location, cntrl.Size);

            for (int scnnum = Screen.AllScreens.GetLowerBound(0); scnnum <= Screen.AllScreens.GetUpperBound(0); scnnum++)
            {
                Screen currScreen = Screen.AllScreens[scnnum];
                Rectangle ScreenIntersection = Rectangle.Intersect(FormBounds, currScreen.WorkingArea);

                if (ScreenIntersection.Width == 0 || ScreenIntersection.Height == 0) continue; // no overlap on this screen

                double PieceArea = ScreenIntersection.Width * ScreenIntersection.Height;
                if (largestOverlappedArea < PieceArea)
                {
                    ScreenNumber = scnnum;  // largest overlap yet found
                    largestOverlappedArea = PieceArea;
                }
                totalOverlappedArea += PieceArea;
            }

            // Overlaps are summed, so a form split across two monitors can pass even when neither
            // monitor alone holds enough of it.
            return totalOverlappedArea >= FormBounds.Width * FormBounds.Height * MinPercentOnScreen;
        }

        /// <summary>
        /// Keeps the first column's width and splits the remaining client width 60/40 between the
        /// other two columns. For example, a 500-pixel client area with a 100-pixel first column
        /// leaves 400, giving widths of 240 and 160.
        /// </summary>
        private void lsv_log_Resize(object sender, EventArgs e)
        {
            double Available = lsv_log.ClientSize.Width;
            Available -= lsv_log.Columns[0].Width;

            lsv_log.Columns[1].Width = (int)(Available * 0.6);
            lsv_log.Columns[2].Width = (int)(Available * 0.4);
        }


        #endregion

        #region List Handlers


        /// <summary>
        /// Copies every log row, not just the selection, as tab-separated text with one row per
        /// line. The status word taken from the row's icon replaces the first column's text, then
        /// each later sub item follows, each ending in a tab.
        /// </summary>
        private void CopyListViewToClipBoard(ListView LSV)
        {
            if (LSV == null) return;

            StringBuilder sb = new StringBuilder();

            foreach (ListViewItem row in LSV.Items)
            {
                sb.Append(StatusTextFromLogImageIndex(row.ImageIndex) + "\t");
                for (int i = 1; i < row.SubItems.Count; i++)
                    sb.Append(row.SubItems[i].Text + "\t");
                sb.Append(Environment.NewLine);
            }

            // SetText refuses an empty string, so an empty log copies nothing.
            if (sb.Length > 0) Clipboard.SetText(sb.ToString());
        }


        /// <summary>
        /// Maps a log icon index to a word. The order must match the image keys set on imglstLog:
        /// error, warning, info, OK and question. Any other index, including -1 for a row with no
        /// icon, gives unknown.
        /// </summary>
        private string StatusTextFromLogImageIndex(int indx)
        {
            switch (indx)
            {
                case 0: return "Error";
                case 1: return "Warning";
                case 2: return "Information";
                case 3: return "Change";
                case 4: return "Debug";
                default: return "unknown";
            }
        }

        private void lsv_log_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C copies the whole log, the same as the context menu's Copy item.
            if (e.KeyCode == Keys.C && e.Control) CopyListViewToClipBoard(lsv_log);
        }

        #endregion

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyListViewToClipBoard(lsv_log);
        }

        /// <summary>
        /// Checks the export target before running UpdateProject. With sub project selection off,
        /// chart 37 is forced, and an earlier record for it that points at a different Procore
        /// project stops the export. With selection on, the chosen chart is checked against its own
        /// earlier target and against the nesting of every other exported chart in the combo.
        /// </summary>
        private async void btn_OK_Click(object sender, EventArgs e)
        {
            if (!Shared.ST.AllowSubProjectSelection)
            {
                // Forced here because the sub project combo is hidden in this mode, and its last
                // stored chart id must not be used.
                Shared.ST.Mirilio_ProjectID = 37;

                var previousExports = TeamplanFuncs.GetAllPreviousExportRecords(tpPrj);
                foreach (var prvExport in previousExports)
                {
                    if (prvExport.ProcoreProjectID == 0) continue; // don't test on empty records
                    if ((prvExport.ProjectChartID == Shared.ST.Mirilio_ProjectID)
                        && (prvExport.ProcoreProjectID != Shared.ST.PC_ProjectID)
                        )
                    {
                        LogInternal("This project was previously exported to a different Procore project", (prvExport.ProcoreProjectNumber + " : " + prvExport.ProcoreProjectID.ToString()), MessageType.eError);
                        return;
                    }
                }
            }
            else
            {
                var sel = cbo_SubProject.SelectedItem as ExportIdentity;
                // A ProcoreProjectID of 0 means this chart was never exported, so any target
                // project is accepted.
                if (sel.ProcoreProjectID != 0
                    && Shared.ST.PC_ProjectID != sel.ProcoreProjectID
                    )
                {
                    LogInternal($"The selected project {Shared.ST.PC_ProjectID} was previously exported to a different Procore project {sel.ProcoreProjectID}",
                        "Export abandoned",
                        MessageType.eError);
                    return;
                }

                foreach (var existing in cbo_SubProject.Items)
                {
                    var exid = existing as ExportIdentity;
                    if (sel.ProjectChartID == exid.ProjectChartID) continue; // one can export many many times
                    if (exid.ProcoreProjectID < 1) continue; // only concerned about actual previous exports

                    // TaskOrderString acts as a hierarchy path: a prefix match of whole levels means
                    // one chart lies inside the other. For example "1.2." starts with "1.", so
                    // "1.2" sits under "1", while "12" does not. Either direction of nesting with
                    // an already-exported chart abandons the export.
                    if ((exid.TaskOrderString + ".").StartsWith(sel.TaskOrderString + "."))
                    {
                        LogInternal("Part of this project was previously exported as an independent sub project",
                                "Export abandoned", MessageType.eError);
                        return;
                    }
                    if ((sel.TaskOrderString + ".").StartsWith(exid.TaskOrderString + "."))
                    {
                        //user is trying to export subprject to separate project, this infringes on a bigger project
                        LogInternal("The selected sub project was previously exported as part of a larger project",
                                "Export abandoned", MessageType.eError);
                        return;
                    }
                }

            }


            // Disabled before the awaited update so repeated clicks cannot start overlapping runs.
            btn_OK.Enabled = false;

            // The target details are stored before the update, so they are already recorded if
            // UpdateProject then fails.
            TeamplanFuncs.StoreProcoreProjectDetailsAgainstSummary(tpPrj);
           
            // A failure is logged and OK is enabled again, so the update can be retried.
            try { await UpdateProject(); }
            catch (Exception ex)
            {
                LogInternal("Error in procedure UpdateProject", ex.Message, MessageType.eError);
                btn_OK.Enabled = true;
            }
        }


        /// <summary>
        /// Makes sure a token exists, then fetches companies and fills the company combo. An
        /// expired token is refreshed first, and the stored token is copied into Rest.Token. If
        /// that token is empty, GetO2AuthToken is tried, and a failure ends the method with nothing
        /// loaded. When no company id is saved yet, zero companies logs an error and stops, and
        /// exactly one company is chosen automatically. With several, the choice is left to the
        /// combo.
        /// </summary>
        private async Task GetProjectsAndCompanies()
        {
            Authentication Autho = new Authentication();

            if (DateTime.Now > Shared.ST.TokenExpieryDateTime)
            {
                await Rest.RefreshToken();
            }

            Rest.Token = Shared.ST.LastToken;

            if (Rest.Token == string.Empty)
            {
                bool Res = await Autho.GetO2AuthToken();
                if (!Res) return;
            }

            List<Company> RegisteredCompanies = await Rest.ListCompanies();

            if (Shared.ST.PC_CompanyID == 0)
                switch (RegisteredCompanies.Count)
                {
                    case 0:
                        {
                            LogInternal("No companies found", "Unable to continue", MessageType.eError);
                            return;
                        }
                    case 1:
                        {
                            Shared.ST.PC_CompanyID = RegisteredCompanies[0].Id;
                        }
                        break;
                }

            PopulateCompaniesCombo(RegisteredCompanies);

        }

        /// <summary>
        /// Lets PopulateCompaniesCombo re-invoke itself on the UI thread when called from another
        /// thread.
        /// </summary>
        private delegate void CompaniesPayload(List<Company> Companies);

        /// <summary>
        /// Binds the company list and selects the saved company id; with no match, the binding's
        /// own default selection stays. Changing the selection this way can raise
        /// SelectedIndexChanged, which, unless suppressed, stores the company and starts loading
        /// its projects.
        /// </summary>
        private void PopulateCompaniesCombo(List<Company> RegisteredCompanies)
        {
            if (cbo_companies.InvokeRequired)
            {
                CompaniesPayload CPL = new CompaniesPayload(PopulateCompaniesCombo);
                cbo_companies.Invoke(CPL, RegisteredCompanies);
            }
            else
            {
                cbo_companies.Items.Clear();
                cbo_companies.DataSource = RegisteredCompanies;
                foreach (Company c in RegisteredCompanies)
                {
                    if (c.Id == Shared.ST.PC_CompanyID)
                    {
                        cbo_companies.SelectedItem = c;
                        break;
                    }
                }
                // An empty list leaves the combo disabled.
                cbo_companies.Enabled = cbo_companies.Items.Count > 0;
            }

        }


        /// <summary>
        /// Lets PopulateProjectsCombo re-invoke itself on the UI thread when called from another
        /// thread.
        /// </summary>
        private delegate void ProjectsPayload(List<Project_pc> Projects);

        /// <summary>
        /// Rebinds the project list and selects the saved project id if it is present. It then
        /// calls the selection handler directly, because that handler is wired to
        /// SelectionChangeCommitted, which fires only on user picks and not on changes made in
        /// code.
        /// </summary>
        private void PopulateProjectsCombo(List<Project_pc> Projects)
        {
            if (cbo_Projects.InvokeRequired)
            {
                ProjectsPayload PPL = new ProjectsPayload(PopulateProjectsCombo);
                cbo_Projects.Invoke(PPL, Projects);
            }
            else
            {
                // Clearing DataSource first makes the combo rebind even when the new list replaces
                // an earlier one.
                cbo_Projects.DataSource = null;
                cbo_Projects.DataSource = Projects;
                foreach (Project_pc p in Projects)
                {
                    if (p.ProjectId == Shared.ST.PC_ProjectID)
                    {
                        cbo_Projects.SelectedItem = p;
                        break;
                    }
                }
                cbo_Projects.Enabled = cbo_Projects.Items.Count > 0;
                cbo_Projects_SelectedIndexChanged(null, null);
            }

        }

        /// <summary>
        /// Lets ShowSubProjects re-invoke itself on the UI thread when called from another thread.
        /// </summary>
        private delegate void SubProjectsPayload(List<ExportIdentity> SubProjects);

        /// <summary>
        /// Fills the sub project combo only once. If it already has items, the call returns, so a
        /// later ResolveProjectsList run, for example after the settings dialog, keeps the existing
        /// list. The stored chart id is selected, and the combo is enabled only when there is more
        /// than one chart to choose from.
        /// </summary>
        private void ShowSubProjects(List<ExportIdentity> PotentialProjects)
        {
            if (cbo_SubProject.InvokeRequired)
            {
                SubProjectsPayload PPL = new SubProjectsPayload(ShowSubProjects);
                cbo_SubProject.Invoke(PPL, PotentialProjects);
            }
            else
            {
                if (cbo_SubProject.Items.Count > 0) return;

                cbo_SubProject.DataSource = PotentialProjects;
                foreach (var p in PotentialProjects)
                {
                    if (Shared.ST.Mirilio_ProjectID == p.ProjectChartID)
                    {
                        cbo_SubProject.SelectedItem = p;
                        break;
                    }
                }
                cbo_SubProject.Enabled = cbo_SubProject.Items.Count > 1;
            }

        }


        /// <summary>
        /// Stores the chosen company and starts reloading its projects. The reload is not awaited,
        /// so the project combo fills later.
        /// </summary>
        private void cbo_companies_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suppressEvents) return;
            var SelItem = cbo_companies.SelectedItem as Company;
            if (SelItem == null) return;

            Shared.ST.PC_CompanyID = SelItem.Id;
            UpdateProjectsCombo();
        }


        /// <summary>
        /// Lists the company's projects and warns when there are none. The empty list is still
        /// bound, so the project combo ends up empty and disabled.
        /// </summary>
        private async Task UpdateProjectsCombo()
        {
            List<Project_pc> ProjectsForCompany = await Rest.ListProjects(Shared.ST.PC_CompanyID);

            if (ProjectsForCompany.Count == 0)
                LogInternal("No Projects found", "You must create a project in Procore before you can export to it", MessageType.eWarning);

            PopulateProjectsCombo(ProjectsForCompany);
        }

        /// <summary>
        /// Shows the sub project and company selectors only when their settings allow it. Hidden
        /// combos still keep the values already stored in the settings.
        /// </summary>
        private void SetSelectorVisability()
        {
            bool ShowSubPrj = Shared.ST.AllowSubProjectSelection;
            lbl_SubProjCaption.Visible = ShowSubPrj;
            cbo_SubProject.Visible = ShowSubPrj;

            bool ShowCompanyList = Shared.ST.ShowAllEntitledCompanies;
            this.lbl_pc_Company.Visible = ShowCompanyList;
            this.cbo_companies.Visible = ShowCompanyList;
        }


        /// <summary>
        /// Runs the export in awaited stages against Shared.ST.PC_ProjectID, with Mirilio_ProjectID
        /// as the source chart. It resets the id map and sets the company header, then adds missing
        /// resources and maps all resource ids. Next it reads Procore tasks into the map, compares
        /// them with the chart's tasks and sends additions and updates. Finally it deletes the
        /// Procore tasks matched to baseline ids that are no longer live.
        /// </summary>
        private async Task UpdateProject()
        {
            // The id map is cleared at the start of each run, before any ids are added below.
            TeamplanFuncs.ClearProcoreIdToMap();

            Rest.SetCompanyIDinRequestHeader(Shared.ST.PC_CompanyID.ToString());

            // The baseline is read up front for the deletion stage, which compares baseline task
            // ids with the live tasks.
            Project bslnPrj = BaselineManager.GetBaselineproject(tpPrj.CurrentBaselineId, tpPrj);

            LogInternal("Synchronizing resources", "", MessageType.eInformation);

            List<Resource_pc> AllExistingPCResources = await Rest.ListResources(Shared.ST.PC_ProjectID);

            List<Resource_pc> MirilioProjectResources = TeamplanFuncs.GetMirilioProjectResources(tpPrj);
            var ResourcesToAdd = MatchResources(AllExistingPCResources, MirilioProjectResources);

            List<Resource_pc> NewResources = await Rest.AddResources(ResourcesToAdd);

            // Newly created resources are joined to the existing ones, so the id map covers
            // resources already in Procore and those just added.
            AllExistingPCResources.AddRange(NewResources);
            TeamplanFuncs.ProcoreIDMap_AddResources(AllExistingPCResources);

            LogInternal("Awaiting confirmation", DateTime.Now.ToLongTimeString(), MessageType.eInformation);

            LogInternal("Reading Tasks in Procore", DateTime.Now.ToLongTimeString(), MessageType.eInformation);
            List<Task_pc> AllExistingPCTasks = await Rest.ListTasks(Shared.ST.PC_ProjectID);
            TeamplanFuncs.ProcoreIDMap_AddTasks(AllExistingPCTasks);

            LogInternal("Reading Tasks in Powerproject", DateTime.Now.ToLongTimeString(), MessageType.eInformation);
            List<Task_pc> MirilioTasks = TeamplanFuncs.GetAstaProjectTasks(tpPrj, Shared.ST.Mirilio_ProjectID);

            LogInternal("Comparing projects", DateTime.Now.ToLongTimeString(), MessageType.eInformation);
            // MatchTasks sets RequiresAdd or RequiresUpdate on each returned task, and the counts
            // logged next are read from those flags.
            List<Task_pc> TasksToAdd = MatchTasks(AllExistingPCTasks, MirilioTasks);

            LogInternal(string.Format("Performing {0} additions and {1} updates",
                Task_pc.CountAdditionFlags(TasksToAdd),
                Task_pc.CountUpdateFlags(TasksToAdd)),
                DateTime.Now.ToLongTimeString(), MessageType.eChange);

            List<Task_pc> AddedTasks = await Rest.AddTasksByGroup(TasksToAdd);
            // Added tasks join AllExistingPCTasks so that FindMissingfromAstaInProcore sees
            // the full remote set, including tasks created moments ago.
            AllExistingPCTasks.AddRange(AddedTasks);

            LogInternal("Awaiting confirmation", DateTime.Now.ToLongTimeString(), MessageType.eInformation);

            List<int> MirilioBaselineTaskIDs = TeamplanFuncs.GetAstaBaselineTasks(bslnPrj, Shared.ST.Mirilio_ProjectID);
            List<int> notInLive = TeamplanFuncs.FindBaselineIDsMissingFromLive(MirilioBaselineTaskIDs, MirilioTasks);
            List<Task_pc> ToBeRemoved = TeamplanFuncs.FindMissingfromAstaInProcore(notInLive, AllExistingPCTasks);
            LogInternal(string.Format("Deleting {0} activities", ToBeRemoved.Count), "", MessageType.eChange);

            await Rest.DeleteTasks(ToBeRemoved);

            LogInternal("Awaiting confirmation", DateTime.Now.ToLongTimeString(), MessageType.eInformation);

            LogInternal("Update complete", DateTime.Now.ToLongTimeString(), MessageType.eInformation);
        }



        /// <summary>
        /// Returns the chart's resources that List.Contains, and so Resource_pc's Equals, does not
        /// find in the Procore list. An empty Procore list returns every chart resource.
        /// </summary>
        private List<Resource_pc> MatchResources(List<Resource_pc> PCRes, List<Resource_pc> MirilioRes)
        {
            List<Resource_pc> res = new List<Resource_pc>();

            foreach (Resource_pc AST in MirilioRes)
            {
                if (!PCRes.Contains(AST))
                {
                    res.Add(AST);
                }
            }

            return res;
        }



        /// <summary>
        /// Sorts the chart's tasks into new and changed. A task that Contains (Task_pc.Equals) does
        /// not find is marked RequiresAdd. A found task is looked up by Source_uid and marked
        /// RequiresUpdate from CompareKeyValues. Unchanged tasks are left out of the result.
        /// </summary>
        private List<Task_pc> MatchTasks(List<Task_pc> PCTasks, List<Task_pc> MirilioTasks)
        {
            List<Task_pc> res = new List<Task_pc>();

            foreach (Task_pc AST in MirilioTasks)
            {
                if (!PCTasks.Contains(AST))
                {
                    AST.RequiresAdd = true;
                    res.Add(AST);
                    continue;
                }
                var pc = PCTasks.Find(x => x.Source_uid == AST.Source_uid);

                AST.RequiresUpdate = TeamplanFuncs.CompareKeyValues(pc, AST);

                if (AST.RequiresUpdate) res.Add(AST);
            }

            return res;

        }


        /// <summary>
        /// Stores the picked project's id and number. It runs on user picks and on the direct call
        /// made after each rebind.
        /// </summary>
        private void cbo_Projects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suppressEvents) return;
            var SelItem = cbo_Projects.SelectedItem as Project_pc;
            if (SelItem == null) return;

            Shared.ST.PC_ProjectID = SelItem.ProjectId;
            Shared.ST.PC_ProjectNumber = SelItem.Project_Number;
            // OK stays off when the project failed its pre-checks on load.
            btn_OK.Enabled = m_preChecksPassed;
        }




        /// <summary>
        /// Opens the settings dialog, and an Abort result closes the main form. With sub project
        /// selection on, ResolveProjectsList runs again to reset the default target; events are not
        /// suppressed here. The selectors are then shown or hidden to match the new settings.
        /// </summary>
        private void btn_settings_Click(object sender, EventArgs e)
        {
            SettingsDialog Dlg = new SettingsDialog();
            if (Dlg.ShowDialog() == DialogResult.Abort) Close();
            if(Shared.ST.AllowSubProjectSelection) ResolveProjectsList();
            SetSelectorVisability();
        }


        /// <summary>
        /// Picks the default export target from earlier export records by rank and writes its ids
        /// into the settings. Chart 37 gets a rank of 1, the chart selected in the project tree
        /// adds 2, and a chart already exported adds 4. For example, an exported chart that is also
        /// selected scores 6, while an unexported chart 37 scores 1. The entry that
        /// ExportIdentity_RankSort places first becomes the default.
        /// </summary>
        private void ResolveProjectsList()
        {

            Shared.ST.Mirilio_ProjectID = 37;
            List<ExportIdentity> PotentialProjects = TeamplanFuncs.GetAllPreviousExportRecords(tpPrj);
            int CurrentChartID = FindCurrentChartID();

            foreach (ExportIdentity EI in PotentialProjects)
            {
                if (EI.ProjectChartID == 37) EI.Rank = 1;
                if (EI.ProjectChartID == CurrentChartID) EI.Rank += 2;
                if (EI.ProcoreProjectID > 0) EI.Rank += 4;
            }

            var rnkSort = new ExportIdentity_RankSort();
            PotentialProjects.Sort(rnkSort);

            // Makes sure there is at least one entry, so PotentialProjects[0] cannot fail when
            // there are no export records.
            EnsureDefaultProject(PotentialProjects);
            var defPrj = PotentialProjects[0];

            Shared.ST.PC_ProjectID = defPrj.ProcoreProjectID;
            // This runs before GetProjectsAndCompanies, so the company id written here decides
            // whether that method auto-selects a lone company, which it does only while the id is
            // 0.
            Shared.ST.PC_CompanyID = defPrj.ProcoreCompanyid;
            Shared.ST.PC_ProjectNumber = defPrj.ProcoreProjectNumber;
            Shared.ST.Mirilio_ProjectID = defPrj.ProjectChartID;

            if (Shared.ST.AllowSubProjectSelection) ShowSubProjects(PotentialProjects);
        }

        /// <summary>
        /// When there are no records, adds one fallback entry for chart 37. Its name is read from
        /// the chart's own object when that lookup succeeds; otherwise it keeps the fixed text.
        /// </summary>
        private void EnsureDefaultProject(List<ExportIdentity> PotentialProjects)
        {
            if (PotentialProjects.Count == 0)
            {
                var ex = new ExportIdentity();
                ex.ProjectChartID = 37;
                ex.ProjectChartName = "Programme";
                try
                {
                    ExpandedTask tsk = tpPrj.ObjectFromID(ex.ProjectChartID);
                    ex.ProjectChartName = tsk.BarAndTaskName;
                }
                catch (Exception) { }

                PotentialProjects.Add(ex);
            }

        }

        /// <summary>
        /// Returns the chart id for the first item selected in the bar chart view's project tree:
        /// the item itself if it is a project, otherwise its owning project. It returns 37 when the
        /// view is not a bar chart, nothing is selected, the item has no owner, or any call throws,
        /// which is also logged.
        /// </summary>
        private int FindCurrentChartID()
        {
            try
            {
                var vw = tpPrj.CurrentView as BarChartView;
                if (vw == null) return 37;

                ProjectTree PrjTree = vw.ProjectTree();

                int[] Sel = PrjTree.GetProjectTreeSelection();
                if (Sel.Length == 0) return 37;

                int CurrentIndex = Sel[0];
                ExpandedTask tsk = tpPrj.ObjectFromID(CurrentIndex);
                if (tsk.IsProject) return tsk.ID;  //looks like this is a valid project id

                // not a project, look for an owner    
                if (tsk.Project != null) return tsk.Project.ID;

                return 37;

            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure FindCurrentChartID", ex.Message, MessageType.eError);
                return 37;
            }

        }

        /// <summary>
        /// Owner-draws each entry with the chart name at the left. For a chart already exported,
        /// its Procore project id is drawn in brackets, ending 10 pixels from the right edge; id
        /// 812, for example, appears as (812). The background is painted only while the list is
        /// dropped down.
        /// </summary>
        private void cbo_SubProject_DrawItem(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            if (e.Index < 0) return;

            ExportIdentity Content = cbo_SubProject.Items[e.Index] as ExportIdentity;

            if (cbo_SubProject.DroppedDown)
                e.DrawBackground();

            g.DrawString(Content.ProjectChartName, e.Font, Brushes.Black, 10, e.Bounds.Top);

            if (Content.ProcoreProjectID > 0)
            {
                float width = g.MeasureString(Content.ProjectChartName, e.Font).Width;
                string txt = $"({Content.ProcoreProjectID})";
                float foot = g.MeasureString(txt, e.Font).Width + 10;
                g.DrawString(txt, e.Font, Brushes.Black, e.Bounds.Width - foot, e.Bounds.Top);
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Stores the picked chart, then moves the company combo to that chart's earlier company
        /// when it differs.
        /// </summary>
        private void cbo_SubProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suppressEvents) return;
            var SelItem = cbo_SubProject.SelectedItem as ExportIdentity;
            if (SelItem == null) return;

            Shared.ST.Mirilio_ProjectID = SelItem.ProjectChartID;
            // a chart exported before goes back to the project it was exported to
            if (SelItem.ProcoreProjectID > 0)
            {
                Shared.ST.PC_ProjectID = SelItem.ProcoreProjectID;
                Shared.ST.PC_CompanyID = SelItem.ProcoreCompanyid;
                Shared.ST.PC_ProjectNumber = SelItem.ProcoreProjectNumber;
            }
            UpdateCompanyToMatchSelection(SelItem);
        }

        /// <summary>
        /// Acts only when the company combo has a current selection that differs from the chart's
        /// company. It then selects the matching company, whose SelectedIndexChanged stores it and
        /// reloads the project list. If no company matches, the combo is left unchanged.
        /// </summary>
        private void UpdateCompanyToMatchSelection(ExportIdentity SelItem)
        {
            if (cbo_companies.SelectedIndex < 0) return;
            var pc = cbo_companies.SelectedItem as Company;
            if (pc == null) return;

            if (SelItem.ProcoreCompanyid != pc.Id)
            {
                foreach (Company c in cbo_companies.Items)
                {
                    if (c.Id == SelItem.ProcoreCompanyid)
                    {
                        cbo_companies.SelectedItem = c;
                        break;
                    }
                }
            }
        }

        private void btn_help_Click(object sender, EventArgs e)
        {
            // A web address passed to Process.Start opens in the system's default handler for such
            // addresses.
            Process.Start("https://help.vendor.example/procore_integration/english/1.0.0/");
        }
    }
}
