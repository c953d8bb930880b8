// Stand-in for the host's automation API (Teamplan type library): an open project. The schedule is
// held in memory and loaded from, and saved back to, a JSON file. Tasks, resources, skills and
// allocations share one id space; the project's root chart has id 37.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Teamplan
{
    public enum ppObjectType { ppExpandedTask = 1 }
    public enum ppTqlQueryOption { ppNoExpansion = 0 }
    public enum ppExecLocale { ppExecuteOnServer = 0 }

    [JsonObject(MemberSerialization.OptIn)]
    public partial class Project
    {
        [JsonProperty] public string Name = string.Empty;
        [JsonProperty] public bool IsLocalProject = true;
        [JsonProperty] public long ServerProjectID;
        [JsonProperty] public double HoursPerDay = 8;
        [JsonProperty] public int CurrentBaselineId;
        [JsonProperty] public List<UserField> UserFields = new List<UserField>();
        [JsonProperty] public List<ExpandedTask> Tasks = new List<ExpandedTask>();
        [JsonProperty] public List<Resource> Resources = new List<Resource>();
        [JsonProperty] public List<Skill> Skills = new List<Skill>();
        [JsonProperty] public List<Allocation> Allocations = new List<Allocation>();
        [JsonProperty] public List<Baseline> Baselines = new List<Baseline>();

        public string FileName = string.Empty;
        public BarChartView CurrentView;
        public BaselineProjects BslnProjects = new BaselineProjects();
        public bool Mounted = true;
        private bool InTransaction;
        private readonly ViewDefinition GanttDefinition;

        /// <summary>The Gantt view's definition takes id 1, which no task uses.</summary>
        public Project()
        {
            GanttDefinition = new ViewDefinition(this, 1);
            GanttDefinition.Open(37);
        }

        public static Project Load(string path)
        {
            Project Prj = JsonConvert.DeserializeObject<Project>(File.ReadAllText(path));
            Prj.FileName = path;
            return Prj;
        }

        public void Save()
        {
            if (FileName != string.Empty)
                File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        internal ExpandedTask Task(int id) { return Tasks.Find(t => t.ID == id); }
        internal Baseline CurrentBaseline { get { return Baselines.Find(b => b.Id == CurrentBaselineId); } }

        public dynamic ObjectFromID(int id)
        {
            if (id == GanttDefinition.ID) return GanttDefinition;
            ExpandedTask tsk = Task(id);
            if (tsk == null) throw new ArgumentException("No object with id " + id);
            tsk.Owner = this;
            return tsk;
        }

        /// <summary>
        /// This stub always gives an empty list, as if no user had the baseline open. The real
        /// project reports the users who do.
        /// </summary>
        public object ListUsersWhoHaveBaselineOpen(int baselineId) { return new string[0]; }

        #region user fields
        /// <summary>Name and type of each user field in turn.</summary>
        public object ListOfUDFs(ppObjectType objectType)
        {
            return UserFields.SelectMany(f => new object[] { f.Name, f.Type }).ToArray();
        }

        public void AddStringUDF(ppObjectType objectType, string name, int length) { AddUDF(name, 9); }
        public void AddBoolUDF(ppObjectType objectType, string name) { AddUDF(name, 0); }
        public void AddIntegerUDF(ppObjectType objectType, string name) { AddUDF(name, 6); }
        public void AddFloatingUDF(ppObjectType objectType, string name) { AddUDF(name, 8); }
        public void AddDateUDF(ppObjectType objectType, string name) { AddUDF(name, 13); }
        public void AddDurationUDF(ppObjectType objectType, string name) { AddUDF(name, 15); }

        /// <summary>User fields can only be added while the project is dismounted.</summary>
        private void AddUDF(string name, int type)
        {
            if (Mounted) throw new InvalidOperationException("Dismount the project before adding a user field");
            if (UserFields.Exists(f => f.Name == name)) throw new InvalidOperationException("User field " + name + " exists");
            UserFields.Add(new UserField { Name = name, Type = type });
        }
        #endregion

        #region mounting, transactions, calendar
        public void Mount() { Mounted = true; }

        /// <summary>Dismounting closes the view.</summary>
        public void Dismount()
        {
            Mounted = false;
            CurrentView = null;
        }

        public void StartTransaction(string name) { InTransaction = true; }
        public bool TransactionInProgress() { return InTransaction; }
        public void EndTransaction() { InTransaction = false; }
        public void AbandonTransaction() { InTransaction = false; }

        public Calendar CurrentDefaultCalendar { get { return new Calendar { HoursPerDay = HoursPerDay }; } }

        /// <summary>Reads a number of days ("2d") or hours ("4h").</summary>
        public RelativeTime DurationFromStringWithCalendar(string text, Calendar cal)
        {
            double n = double.Parse(text.Substring(0, text.Length - 1), System.Globalization.CultureInfo.InvariantCulture);
            return new RelativeTime(text.EndsWith("d") ? n * cal.HoursPerDay : n);
        }
        #endregion

        #region baselines
        /// <summary>Opens a baseline as a project of its own, found again by its file name.</summary>
        public void OpenBaseline(int baselineId, int mode)
        {
            Baseline B = Baselines.Find(b => b.Id == baselineId);
            if (B == null) throw new ArgumentException("No baseline " + baselineId);
            Project BP = new Project { Name = B.Name, Tasks = B.Tasks, ServerProjectID = ServerProjectID, HoursPerDay = HoursPerDay };
            BP.FileName = B.Pathname;
            BslnProjects.Add(BP);
        }

        public IEnumerable<BaselineSummary> BaselineSummaries
        {
            get { return Baselines.Select(b => new BaselineSummary { BaselineId = b.Id, Pathname = b.Pathname, BaselineProjectId = ServerProjectID }); }
        }
        #endregion
    }

    public class UserField
    {
        public string Name;
        public int Type;
    }

    public class Resource
    {
        public int Id;
        public string Name = string.Empty;
    }

    /// <summary>A skill is played by a resource.</summary>
    public class Skill
    {
        public int Id;
        public int Player;
    }

    /// <summary>An allocation of a skill to a task.</summary>
    public class Allocation
    {
        public int Id;
        public int Task;
        public int AllocationOf;
    }

    public class Baseline
    {
        public int Id;
        public string Name = string.Empty;
        public List<ExpandedTask> Tasks = new List<ExpandedTask>();
        [JsonIgnore] public string Pathname { get { return Path.Combine(Path.GetTempPath(), "baseline-" + Id + ".tmp"); } }
    }

    public class BaselineSummary
    {
        public int BaselineId;
        public string Pathname;
        public long BaselineProjectId;
    }

    /// <summary>Open baselines, numbered from 1.</summary>
    public class BaselineProjects
    {
        private readonly List<Project> Items = new List<Project>();
        public int Count { get { return Items.Count; } }
        public Project Item(int index) { return Items[index - 1]; }
        internal void Add(Project P) { Items.Add(P); }
    }

    public class ExpandedTask
    {
        public int ID;
        public string Name = string.Empty;
        public int Parent;
        public bool IsProject;
        public bool Milestone;
        public bool Critical;
        public DateTime Start;
        public DateTime Finish;
        public DateTime? ActualStart;
        public DateTime? ActualFinish;
        public double DurationHours;
        public double PercentComplete;
        public string UniqueTaskID;
        public string Wbs = string.Empty;
        public string Notes = string.Empty;
        public Dictionary<string, string> UDFs = new Dictionary<string, string>();

        [JsonIgnore] internal Project Owner;
        [JsonIgnore] public string BarAndTaskName { get { return Name; } }

        /// <summary>The nearest chart above this task.</summary>
        [JsonIgnore] public ExpandedTask Project
        {
            get
            {
                for (ExpandedTask t = Owner.Task(Parent); t != null; t = Owner.Task(t.Parent))
                    if (t.IsProject) { t.Owner = Owner; return t; }
                return null;
            }
        }

        public void SetUDF(string name, string value)
        {
            if (!Owner.UserFields.Exists(f => f.Name == name)) throw new ArgumentException("No user field " + name);
            UDFs[name] = value;
        }
    }

    public class ViewDefinition
    {
        private readonly Project Prj;
        public int ID;
        internal ViewDefinition(Project P, int id) { Prj = P; ID = id; }

        /// <summary>Opens the view (37 is the Gantt view) with nothing selected.</summary>
        public BarChartView Open(int viewType)
        {
            Prj.CurrentView = new BarChartView { Definition = this };
            return Prj.CurrentView;
        }
    }

    public class BarChartView
    {
        public ViewDefinition Definition;
        private readonly ProjectTree Tree = new ProjectTree();
        public ProjectTree ProjectTree() { return Tree; }
    }

    public class ProjectTree
    {
        private int[] Selection = new int[0];
        public int[] GetProjectTreeSelection() { return Selection; }
        public void SetProjectTreeSelection(int[] ids) { Selection = ids; }
    }

    public class Calendar
    {
        public double HoursPerDay;
    }

    public class RelativeTime
    {
        public double Hours;
        public RelativeTime(double hours) { Hours = hours; }
    }
}
