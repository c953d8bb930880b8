/*
 * Declares the JSON shapes used to read and write companies, projects, schedule tasks, users and
 * resources, plus local working flags on tasks and the comparers that order tasks and export
 * entries. The rest is support code: a string escaper that makes free text fit inside a JSON
 * string, lookup of localised text from an embedded resource table, and an in-memory logger. The
 * logger mirrors each message into a WinForms ListView and drives a 30-step progress bar,
 * marshalling onto the UI thread when it is called from another thread. Logging needs SetupLogging
 * before AddMsg or RefreshDisplay, because both read the settings object without a null check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Resources;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using Newtonsoft.Json;

namespace APPToProcore
{
    #region "Project_PC"
    class Company
    {
        /// <summary>
        /// Shows the id in brackets, a tab, then the name, so a list of companies lines up by name.
        /// </summary>
        public override string ToString()
        {
            return String.Format("({0}) \t{1}", Id, Name);
        }

        /// <summary>
        /// -1 is the value before deserialisation fills it in.
        /// </summary>
        [JsonProperty("id")]     public Int64   Id = -1;
        [JsonProperty("is_active")]    public  bool Active = false;
        [JsonProperty("name")]  public String  Name = string.Empty;

    }

    class Project_pc
    {
        public override string ToString()
        {
            // Uses the display name, so a project placed directly in a list control shows that
            // text.
            return DisplayName;
        }
        [JsonProperty("id")]                            public long ProjectId = -1;
        [JsonProperty("name")]                          public string Name  = string.Empty;
        [JsonProperty("display_name")]                  public string DisplayName = string.Empty;
        [JsonProperty("project_number")]                public string Project_Number = string.Empty;
        [JsonProperty("address")]                       public string Address  = string.Empty;
        [JsonProperty("city")]                          public string City = string.Empty;
        [JsonProperty("state_code")]                    public string State_Code = string.Empty;
        [JsonProperty("country_code")]                  public string Country_Code = string.Empty;
        [JsonProperty("zip")]                           public string Zip = string.Empty;
    }
    class SyncTask_pcList
    {
        /// <summary>
        /// Null until a response is deserialised; holds the tasks found under the "entities" key.
        /// </summary>
        [JsonProperty("entities")]                      public List<Task_pc> PCTaskList = null;

    }

    class Task_pc : IEquatable<Task_pc>
    {
        /// <summary>
        /// The JsonIgnore fields are local working state; they are never sent or read as JSON.
        /// OrderArray is the numeric sort key used by OrderStringSort.
        /// </summary>
        [JsonIgnore]                                    public int[] OrderArray;
        [JsonIgnore]                                    public int HierarchyLevel = 0;
        /// <summary>
        /// RequiresUpdate and RequiresAdd mark tasks for the next sync pass; CountUpdateFlags and
        /// CountAdditionFlags count them.
        /// </summary>
        [JsonIgnore]                                    public bool RequiresUpdate = false;
        [JsonIgnore]                                    public bool RequiresAdd = false;
        [JsonProperty("resource_ids")]                  public long[] Resource_ids;

        [JsonProperty("id")]                            public long id  = 0;
        [JsonProperty("name")]                           public string name = string.Empty;
        [JsonProperty("task_name")]                      public string Task_name = string.Empty;
        /// <summary>
        /// The nullable dates default to DateTime.MinValue rather than null, so a null value can
        /// only come from a JSON null.
        /// </summary>
        [JsonProperty("start_datetime")]                 public DateTime? Start_Date = DateTime.MinValue;
        [JsonProperty("finish_datetime")]                public DateTime? Finish_Date = DateTime.MinValue;
        [JsonProperty("percentage")]                    public double Percentage = 0;
        [JsonProperty("color")]                         public string Colour = string.Empty;
        [JsonProperty("parent_id")]                     public long? Parent_id = null;
        [JsonProperty("pending")]                       public bool pending = false;
        [JsonProperty("activity_id")]                   public string activity_id_pc = string.Empty;
        [JsonProperty("critical_path")]                 public bool Critical_path = false;
        [JsonProperty("milestone")]                     public bool Milestone = false;
        [JsonProperty("actual_start")]                  public DateTime? Actual_Start = DateTime.MinValue;
        [JsonProperty("actual_finish")]                 public DateTime? Actual_Finish = DateTime.MinValue;
        [JsonProperty("row_number")]                    public int? row_number_pc = 0;
        [JsonProperty("has_children")]                  public bool Has_children = false;
        [JsonProperty("full_outline_path")]             public string full_outline_path = string.Empty;
        [JsonProperty("source_uid")]                    public string Source_uid = string.Empty;
        [JsonProperty("wbs")]                           public string WBS = string.Empty;
        [JsonProperty("schedule_activity_id")]          public string Schedule_activity_id = string.Empty;
        [JsonProperty("schedule_duration")]             public double Schedule_Duration = 0;
        [JsonProperty("notes")]                         public string Notes = string.Empty;
        [JsonProperty("baseline_start")]                public DateTime? Baseline_Start = DateTime.MinValue;
        [JsonProperty("baseline_finish")]               public DateTime? Baseline_Finish = DateTime.MinValue;
        [JsonProperty("start_variance")]                public double Start_variance = 0;
        [JsonProperty("finish_variance")]               public double Finish_variance = 0;

        [JsonProperty("created_by")]                    public PCUser created_by = new PCUser();
        [JsonProperty("updated_by")]                    public PCUser Updated_By = new PCUser();

        [JsonProperty("created_at")]                    public DateTime? Created_Date = DateTime.MinValue;
        [JsonProperty("updated_at")]                    public DateTime? Updated_Date = DateTime.MinValue;

        [JsonProperty("key")]                           public string Key = string.Empty;
        [JsonProperty("resource_name")]                 public string Resource_name = string.Empty;



        /// <summary>
        /// Returns how many tasks in the list have RequiresAdd set; an empty list gives 0.
        /// </summary>
        public static int CountAdditionFlags(List<Task_pc> Items)
        {
            int r = 0;
            foreach (Task_pc x in Items) if (x.RequiresAdd) r++;
            return r;
        }
        public static int CountUpdateFlags(List<Task_pc> Items)
        {
            int r = 0;
            foreach (Task_pc x in Items) if (x.RequiresUpdate) r++;
            return r;
        }

        /// <summary>
        /// Identity is Source_uid alone, so List methods such as Contains and IndexOf treat two
        /// tasks with the same Source_uid as the same task, even if their ids or dates differ.
        /// </summary>
        public bool Equals(Task_pc other)
        {
            return (Source_uid == other.Source_uid);
        }

        /// <summary>
        /// Copies every instance field, public or not, from source to destination by reflection,
        /// including the JsonIgnore flags and OrderArray. Reference fields such as OrderArray,
        /// Resource_ids and the PCUser objects are assigned, not cloned, so both tasks then share
        /// those objects. Fields come from destination's runtime type, so source must have each of
        /// them too.
        /// </summary>
        public static void CopyCommonProperties(Task_pc source, Task_pc destination)
        {
            Type t = destination.GetType();
            System.Reflection.FieldInfo[] fi = t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.FieldInfo fe in fi)
            {
               fe.SetValue(destination, fe.GetValue(source));
            }
        }
   }
    class PCUser
    {
        /// <summary>
        /// The fields are private, but their JsonProperty attributes still let the JSON serializer
        /// read and write them.
        /// </summary>
        [JsonProperty("id")] long UserId;
        [JsonProperty("login")] string LoginAddress = string.Empty;
        [JsonProperty("Name")] string UserName = string.Empty;
    }
    
    class Task_pc_hierarchySoter : IComparer<Task_pc>
    {
        /// <summary>
        /// Sorts by HierarchyLevel in ascending order, so level 0 tasks come first; tasks on the
        /// same level have no set order among themselves.
        /// </summary>
        public int Compare(Task_pc x, Task_pc y)
        {
            return x.HierarchyLevel.CompareTo(y.HierarchyLevel);
        }
    }
    class OrderStringSort : IComparer<Task_pc>
    {
        /// <summary>
        /// Compares the OrderArray values element by element as numbers, so [1,10] sorts after
        /// [1,9], which a text compare of "1.10" and "1.9" would reverse. If one array is a prefix
        /// of the other, the shorter sorts first: [1,2] comes before [1,2,3]. Equal length and
        /// equal values give 0.
        /// </summary>
        public int Compare(Task_pc x, Task_pc y)
        {
            int cr;
            int n = x.OrderArray.Length;
            if (y.OrderArray.Length < n) n = y.OrderArray.Length;
            for (int i = 0; i < n; i++)
            {
                cr = x.OrderArray[i].CompareTo(y.OrderArray[i]);
                if (cr != 0) return cr;
            }

            if (y.OrderArray.Length > x.OrderArray.Length) return -1;
            if (x.OrderArray.Length > y.OrderArray.Length) return 1;
            return 0;
        }
    }

    public class ProjectResource_pc
    {
        /// <summary>
        /// Pairs a project id with one resource; Resource stays null until it is deserialised.
        /// </summary>
        [JsonProperty("project_id")] public long Project = 0;
        [JsonProperty("resource")] public Resource_pc Resource = null;
    }
    /// <summary>
    ///    Used to store information about each resource in a project
    /// </summary>
    public class Resource_pc : IEquatable<Resource_pc>
    {
        /// <summary>
        /// Resources are equal when their source_uid values match; the id and the name are ignored.
        /// </summary>
        public bool Equals(Resource_pc other)
        {
            return (source_uid == other.source_uid);
        }
        [JsonProperty("source_uid")] public string source_uid = string.Empty;
        [JsonProperty("id")]          public long Resource_id_pc = 0;
        [JsonProperty("name")]        public string ResourceName = string.Empty;
    }

    public class ExportIdentity : IComparable
    {
        public long         ProcoreCompanyid;
        public long         ProcoreProjectID;

        public int          ProjectChartID = -1;
        public string       ProjectChartName = string.Empty;
        public string       ProcoreProjectNumber = string.Empty;
        public string       TaskOrderString = string.Empty;
        public int          Rank = 0;
        /// <summary>
        /// Orders by TaskOrderString with a culture-aware string compare. Null, or an object that
        /// is not an ExportIdentity, returns -1, so this entry sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            ExportIdentity item = obj as ExportIdentity;
            if (item == null) return -1;
            return this.TaskOrderString.CompareTo(item.TaskOrderString);
        }
        public override string ToString()
        {
            // A project id of 0 or less shows the "(000000)" placeholder in place of a project
            // number.
            if (ProcoreProjectID > 0)
                return "("+ this.ProcoreProjectNumber + ") - " + this.ProjectChartName;
            else
                return "(000000) - " + this.ProjectChartName;
        }
    }
    public class ExportIdentity_RankSort : IComparer<ExportIdentity>
    {
        public int Compare(ExportIdentity x, ExportIdentity y)
        {
            // y is compared to x, so the order is by Rank descending: Rank 5 sorts before Rank 2.
            return y.Rank.CompareTo(x.Rank);
        }
    }
    #endregion 

    #region  Text and file functions
    class JSONCleaner
    {
        #region "Fix for string with control characters breaking JSON decode"
        /// <summary>
        /// One builder is shared by every call and cleared at the start of each one, so the text is
        /// read out before the next call reuses it.
        /// </summary>
        private static readonly StringBuilder StrBldr = new StringBuilder();
        internal static string Clean(string textforJson)
        {
            // Null and empty input both give an empty string, never null.
            if (textforJson == null || textforJson.Length == 0)
            {
                return "";
            }
            // Backslashes become " : " before the escaping loop runs, so no escape sequence
            // appended later can be mistaken for one from the input. For example, a\b"c becomes a
            // : b\"c.
            textforJson = textforJson.Replace(@"\", " : ");

            StrBldr.Clear();
            foreach (char ch in textforJson)
            {
                switch (ch)
                {
                    // Quotes, backspace, tab, line feed, form feed and carriage return become JSON
                    // escape sequences; every other character, vertical tab included, is copied
                    // unchanged.
                    case '"':   //  2 - Double quote
                        StrBldr.Append('\\');
                        StrBldr.Append(ch);
                        break;

                    case '\b':  //  8 - Backspace
                        StrBldr.Append(@"\b");
                        break;

                    case '\t':  //  9 - Horizontal Tab
                        StrBldr.Append(@"\t");
                        break;

                     case '\n': // 10 - Line feed
                        StrBldr.Append(@"\n");
                        break;

                    case '\f': // 12 - Form Fead
                        StrBldr.Append(@"\f");
                        break;

                    case '\r': // 13 - Carriage Return
                        StrBldr.Append(@"\r");
                        break;

                    case '\v': // 11 - Vertical Tab
                    default:
                        StrBldr.Append(ch);
                        break;
                }
            }
            return StrBldr.ToString();
        }
        #endregion


    }
    #endregion

    #region "Language management"
    static class Langs
    {
        /// <summary>
        /// Makes resource keys match regardless of case. This only takes effect after it is called,
        /// since RM is created with the default setting.
        /// </summary>
        internal static void InitaliseModule()
        {
            RM.IgnoreCase = true;  
        }
        public static void ChangeCulture(string CIString)
        {
            // Changes only the calling thread's UI culture, and GT reads resources in that
            // culture; CurrentCulture below is a separate field and is not changed.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(CIString);
        }

        /// <summary>
        /// Looks TextCode up in the resource table for the current UI culture. A missing key
        /// returns the code itself, so a caller always gets text. In either case each '~' becomes a
        /// line break.
        /// </summary>
        internal static string GT(string TextCode)
        {
            string NewString = RM.GetString(TextCode);
            if (NewString == null)
            {
                NewString = TextCode;
            }
            return NewString.Replace('~', '\n');
        }

        public static System.Globalization.CultureInfo CurrentCulture = new System.Globalization.CultureInfo("en-GB");

        private static ResourceManager RM = new ResourceManager("AstaProgressTool.LangRes", System.Reflection.Assembly.GetExecutingAssembly());



    }
    #endregion


    #region "Logging"
    class Logging
    {
        /// <summary>
        /// All display filters start on, so every message type shows until a caller turns one off.
        /// </summary>
        public Logging()
        {
            filter_ShowInfo = true;
            filter_ShowWarnings = true;
            filter_ShowErrors = true;
            filter_ShowChanges = true;
            filter_ShowDebug = true;
            LoggedOnuser = Environment.UserName;
        }

        private List<LogItem> _Logs = new List<LogItem>();

        /// <summary>
        /// Holds the UI controls the logger writes to; any of them may be null, and the matching
        /// output is then skipped.
        /// </summary>
        internal class LogSettings
        {
            public LogSettings() { }
            internal bool AppVisible;
            internal bool DebugMode = false;
            internal System.Windows.Forms.ListView ListViewOutputControl = null;
            internal System.Windows.Forms.Label StatusLabelControl = null;
            internal System.Windows.Forms.ProgressBar PBar = null;
        };
        /// <summary>
        /// Empties the stored messages and then redraws, which leaves the list view empty.
        /// </summary>
        public void ClearLog()
        {
            _Logs.Clear();
            RefreshDisplay();
        }

        internal bool filter_ShowInfo { get; set; }                       // Settings, not logs
        internal bool filter_ShowWarnings { get; set;  }
        internal bool filter_ShowErrors  { get; set; }
        internal bool filter_ShowChanges { get; set; }
        internal bool filter_ShowDebug   { get; set; }
        /// <summary>
        /// Counts every stored message, including ones the display filters hide.
        /// </summary>
        internal int TotalMessageCount { get { return _Logs.Count; } }
        internal string LoggedOnuser { get; set; }

        private System.DateTime c_StartTime = DateTime.Now;
        private int ProgressInterval = 1;
        private int ProgressCount = 0;
        private int ProgressValue = 0;
        private int StatusMsgCounter = 0;
        /// <summary>
        /// On finalisation drops the stored messages and detaches the list view; any exception is
        /// swallowed.
        /// </summary>
        ~Logging()
        {
            try
            {
                _Logs.Clear();
                _Logs = null;
                if (Settings_Internal != null) Settings_Internal.ListViewOutputControl = null;
            }
            catch (Exception) { }
        }


        private LogSettings Settings_Internal;
        /// <summary>
        /// Must be called before AddMsg or RefreshDisplay, which read these settings without a null
        /// check.
        /// </summary>
        internal void SetupLogging(LogSettings ApplicationValues)
        {
            Settings_Internal = ApplicationValues;
         }
        private delegate void StatusLabel(string Message);
        internal void StatusMsg(string Message)
        {
        }

        /// <summary>
        /// Debug messages are dropped unless DebugMode is on; the others are stored even when a
        /// display filter hides them. With no type given, a message is logged as eSeriousError.
        /// </summary>
        internal void AddMsg(String msg, String detail = "", MessageType MsgType = MessageType.eSeriousError)
        {
            if (MsgType == MessageType.eDebug && Settings_Internal.DebugMode == false) return;

            msg     = CleanForSQL(msg);
            detail  = CleanForSQL(detail);

            LogItem LI = new LogItem( msg, detail, MsgType);
            _Logs.Add(LI);
            AppendToLogDisplay(LI);
            StatusMsg(msg + " " + detail);
        }
        /// <summary>
        /// Strips single quotes, carriage returns and line feeds, so It's\r\nok becomes Itsok.
        /// Stored messages therefore contain no line breaks.
        /// </summary>
        private string CleanForSQL(string txt)
        {
            txt = txt.Replace("'", "");
            txt = txt.Replace("\r", "");
            txt = txt.Replace("\n", "");
            return txt;
        }


        /// <summary>
        /// Clears the list view and re-adds each stored message through the current filters, so
        /// changing a filter_Show flag only shows after this is called. Exceptions while adding are
        /// swallowed.
        /// </summary>
        internal void RefreshDisplay()
        {
            if (Settings_Internal.ListViewOutputControl == null) return;
            ClearDisplay(false);
            try
            {
                foreach (LogItem LI in _Logs)
                {
                    AppendToLogDisplay(LI);
                }
            }

            catch (Exception) { }
        }
        private delegate void ClearListview(bool ClearGroups = true);
        private void ClearDisplay(bool ClearGroups = true)
        {
            if (Settings_Internal == null) return;
            if (Settings_Internal.ListViewOutputControl == null) return;

            // ListView members must be used on the thread that owns the control, so a call from
            // another thread re-runs this method on that thread through Invoke.
            if (!Settings_Internal.ListViewOutputControl.InvokeRequired)
            {
                Settings_Internal.ListViewOutputControl.Items.Clear();
            }
            else
            {
                ClearListview d = new ClearListview(ClearDisplay);
                Settings_Internal.ListViewOutputControl.Invoke(d, new object[] { ClearGroups });
            }
        }

        private delegate void AddToLog(LogItem LI);
        private void AppendToLogDisplay(LogItem LI)
        {
            if (Settings_Internal == null) return;
            if (Settings_Internal.ListViewOutputControl == null) return;
            // The message is still kept in _Logs; RefreshDisplay can show it later if the filter
            // changes.
            if (PassesTypeFilter(LI.Mtype) == false) return; // Skip the adding to display
   
            int ImageIndex = getMessageTypeAsIconIndex(LI.Mtype);

            if (!Settings_Internal.ListViewOutputControl.InvokeRequired)
            {
                // The first column holds only the type icon; the message and details go in two
                // sub-item columns, and TopItem scrolls the new row into view.
                System.Windows.Forms.ListViewItem item1 = new System.Windows.Forms.ListViewItem("", ImageIndex);
                item1.SubItems.Add(" " + LI.Message.Replace('\n', '~'));
                item1.SubItems.Add(" " + LI.Details.Replace('\n','~'));
                Settings_Internal.ListViewOutputControl.Items.Add(item1);
                Settings_Internal.ListViewOutputControl.TopItem = item1;
            }
            else
            {
                AddToLog @add = new AddToLog(AppendToLogDisplay);
                Settings_Internal.ListViewOutputControl.Invoke(@add, new object[] { LI });
            }
            // Processes pending window messages so the list repaints while long work runs on the
            // UI thread.
            Application.DoEvents();
        }

        /// <summary>
        /// The bar moves one step each time ProgressCount reaches ProgressInterval. Because the
        /// count restarts at 1, not 0, the first step takes ProgressInterval calls and each later
        /// one takes one fewer. With an interval of 4, steps come at calls 4, 7, 10 and so on. With
        /// an interval of 1, every call moves the bar.
        /// </summary>
        internal void IncrementProgressBar()
        {
            ProgressCount++;
            if (ProgressCount >= ProgressInterval)
            {
                ProgressValue++;
                ProgressCount = 1;
                SetProgressBarValue(ProgressValue);
            }
        }

        internal void SetProgressBarSetSize(Object ListCollection)
        {
            // The argument must implement ICollection, or the cast throws.
            SetProgressBarSetSize(((System.Collections.ICollection)ListCollection).Count);
        }
        internal void SetProgressBarSetSize(int value)
        {
            // Resets the counters for a new run of value items. Zero or a negative size leaves the
            // interval at 1.
            ProgressInterval = 1;
            ProgressCount = 0;
            ProgressValue = 0;
            if (value <= 0) return;
            // Integer division onto 30 bar steps: 100 items give 100/30 + 1 = 4, and 29 or fewer
            // give 1.
            ProgressInterval = (value / 30) + 1;              //      Based on steps of the progress bar
        }

        private delegate void SendInteger(int i);
        internal void SetProgressBarValue(int Value)
        {
            // The value is capped at 30 before anything else, so ProgressValue can keep growing
            // past the end while the bar stays on the top step.
            if (Value > 30) Value = 30;
            if (Settings_Internal == null) return;
            if (Settings_Internal.PBar == null) return;
            // From a worker thread, the call is re-run on the bar's own thread through Invoke.
            if (Settings_Internal.PBar.InvokeRequired)
            {
                SendInteger DelegateMethod = new SendInteger(SetProgressBarValue);
                Settings_Internal.PBar.Invoke(DelegateMethod, new object[] { Value });
            }
            else
            {
                Settings_Internal.PBar.Value = Value;
            }
        }
        internal void SetProgressBarComplete()
        {
            // 30 is the top step used throughout the progress code.
            SetProgressBarValue(30);
        }
        //\\  Functionality for display filtering on message types
        private bool PassesTypeFilter(MessageType Mtype)
        {
            // Errors of both severities share one filter. Summary messages and any type not listed
            // are always shown.
            switch (Mtype)
            {
                case MessageType.eSeriousError:
                case MessageType.eError:
                    return filter_ShowErrors;
                 case MessageType.eWarning:
                    return filter_ShowWarnings;
                 case MessageType.eInformation:
                    return filter_ShowInfo;
                 case MessageType.eChange:
                    return filter_ShowChanges;
                 case MessageType.eSummary:
                    return true;
                 case MessageType.eDebug:
                    return filter_ShowDebug;
                 default:
                    return true;
            }
        }

        /// <summary>
        /// Totals for each message kind, filled in by CountMessageTypes.
        /// </summary>
        internal struct LogStats
        {
            internal int ErrorCount;
            internal int WarnignCount;
            internal int MessageCount;
            internal int ChangeCount;
        }
        internal LogStats CountMessageTypes()
        {
            LogStats LS = new LogStats();
            // Summary and information messages are counted together; debug messages and unlisted
            // types are not counted at all.
            foreach (LogItem LI in _Logs)
            {
                switch (LI.Mtype)
                {
                    case MessageType.eSeriousError:
                    case MessageType.eError:
                        LS.ErrorCount++;
                        break;
                     case MessageType.eWarning:
                        LS.WarnignCount++;
                        break;
                     case MessageType.eSummary:
                     case MessageType.eInformation:
                        LS.MessageCount++;
                        break;
                    case MessageType.eChange:
                        LS.ChangeCount++;
                        break;
                    case MessageType.eDebug:                // Not really a count but an indicator
                        break;
                     default:
                        break;
                }
            }

            return LS;
        }

        private String GetMessageTypeAsText(MessageType MsgType)
        {
            // eChange and any type not listed give "Unknown".
            switch (MsgType)
            {
                case MessageType.eDebug:
                    return "Debug";
                 case MessageType.eSeriousError:
                 case MessageType.eError:
                    return "Errors";
                 case MessageType.eSummary:
                 case MessageType.eInformation:
                    return "Information";
                 case MessageType.eWarning:
                    return "Warnings";
                 default:
                    return "Unknown";
            }
        }
        private int getMessageTypeAsIconIndex(MessageType Mtype)
        {
            // Gives the image index shown beside each row; debug messages and any unlisted type
            // share index 4.
            switch (Mtype)
            {
                case MessageType.eSeriousError:
                case MessageType.eError:
                    return 0;
                 case MessageType.eWarning:
                    return 1;
                 case MessageType.eSummary:
                 case MessageType.eInformation:
                    return 2;
                 case MessageType.eDebug:
                    return 4;
                 case MessageType.eChange:
                    return 3;
                 default:
                    return 4;
            }
        }

        private String sqlDateTimeFormat(DateTime InDate)
        {
            // DateTime.MinValue is written as a fixed 1900 value in place of year 1; other dates
            // use a year-month-day, 24-hour pattern with a literal T between date and time.
            if (InDate == DateTime.MinValue) return "1900-1-1T00:00:00";
            return InDate.ToString("yyyy-MM-ddTHH:mm:ss");
        }
    }
    class LogItem
    {
        internal int RunNumber;
        internal DateTime DateStamp;
        internal String Details;
        internal String Message;
        internal MessageType Mtype;
        internal String CurUserID;

        public LogItem() { SetDefaults(); }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves CurUserID null; both set RunNumber
        /// to -1 and stamp the current local time.
        /// </summary>
        public LogItem(String msg, String detail, MessageType MsgType)
        {
            Message = msg;
            Details = detail;
            DateStamp = DateTime.Now;
            Mtype = MsgType;
            RunNumber = -1;
        }
        private void SetDefaults()
        {
            Message = string.Empty;
            Details = string.Empty;
            DateStamp = DateTime.Now;
            Mtype = MessageType.eDebug;
            CurUserID = string.Empty;
            RunNumber = -1;
        }
    }

    #endregion

    #region "Local Notes file"
    class Notes
    { public Notes() { } }
    #endregion
}
