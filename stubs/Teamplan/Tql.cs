// Stand-in for the host's automation API (Teamplan type library): the TQL queries the add-in sends,
// answered from the in-memory project. A query is "Select <columns> FROM <table> [WHERE <terms>]"
// with terms joined by OR, each "<column> = <value>", "<column> <> <value>" or "<column> in (<ids>)".
// Each row is an object[] of the selected columns in order, or the bare value for one column.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Teamplan
{
    public partial class Project
    {
        private static readonly Regex Query = new Regex(@"^\s*select\s+(?<cols>.+?)\s+from\s+(?<table>\w+)(\s+where\s+(?<where>.+))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Term = new Regex(@"^\s*(?<col>.+?)\s*(?<op><>|=|\s+in\s+)\s*(?<val>.+?)\s*$", RegexOptions.IgnoreCase);

        public dynamic ExecuteTQL(string text, ppTqlQueryOption option, ppExecLocale locale)
        {
            Match M = Query.Match(text);
            if (!M.Success) throw new ArgumentException("TQL syntax: " + text);
            string[] Cols = SplitTopLevel(M.Groups["cols"].Value, ',');
            IEnumerable<object> Rows = TableRows(M.Groups["table"].Value);
            string[] Terms = M.Groups["where"].Success ? Regex.Split(M.Groups["where"].Value, @"\s+OR\s+", RegexOptions.IgnoreCase) : new string[0];

            var Result = new List<object>();
            foreach (object row in Rows)
            {
                if (Terms.Length > 0 && !Terms.Any(t => Matches(row, t))) continue;
                object[] values = Cols.Select(c => Column(row, c)).ToArray();
                Result.Add(values.Length == 1 ? values[0] : values);
            }
            return Result.ToArray();
        }

        private IEnumerable<object> TableRows(string table)
        {
            switch (table.ToLowerInvariant())
            {
                case "taskbase":
                case "expandedtask": return Tasks.Select(t => { t.Owner = this; return (object)t; });
                case "permanentresource": return Resources;
                case "permresourceskill": return Skills;
                case "permanentscheduledallocation": return Allocations;
                default: throw new ArgumentException("Unknown TQL table " + table);
            }
        }

        private bool Matches(object row, string term)
        {
            Match M = Term.Match(term);
            if (!M.Success) throw new ArgumentException("TQL condition: " + term);
            object v = Column(row, M.Groups["col"].Value);
            string op = M.Groups["op"].Value.Trim().ToLowerInvariant();
            if (op == "in")
            {
                var ids = M.Groups["val"].Value.Trim('(', ')', ' ').Split(',').Select(s => s.Trim());
                var have = v is IEnumerable<int> set ? set.Select(i => i.ToString()) : new[] { Text(v) };
                return have.Intersect(ids).Any();
            }
            bool equal = string.Equals(Text(v), M.Groups["val"].Value.Trim('\''), StringComparison.OrdinalIgnoreCase);
            return op == "=" ? equal : !equal;
        }

        private static string Text(object v)
        {
            return v == null || v is DBNull ? string.Empty : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private object Column(object row, string col)
        {
            col = col.Trim();
            if (col.StartsWith("ExpandedTask.", StringComparison.OrdinalIgnoreCase)) col = col.Substring(13);
            ExpandedTask T = row as ExpandedTask;
            if (T == null)
            {
                var field = row.GetType().GetFields().FirstOrDefault(f => string.Equals(f.Name, col, StringComparison.OrdinalIgnoreCase));
                if (field == null) throw new ArgumentException("Unknown TQL column " + col);
                return field.GetValue(row);
            }
            if (col.StartsWith("\""))
            {
                string name = col.Trim('"');
                if (!UserFields.Exists(f => f.Name == name)) throw new ArgumentException("Unknown user field " + name);
                string value;
                return T.UDFs.TryGetValue(name, out value) ? value : string.Empty;
            }
            ExpandedTask B = CurrentBaseline?.Tasks.Find(b => b.ID == T.ID);
            switch (col.ToLowerInvariant())
            {
                case "id": return T.ID;
                case "uniquetaskid": return T.UniqueTaskID ?? T.ID.ToString();
                case "actualfinish": return T.ActualFinish ?? (object)DBNull.Value;
                case "actualstart": return T.ActualStart ?? (object)DBNull.Value;
                case "formula('(task[~cb].finish)')": return B?.Finish;
                case "formula('(task[~cb].start)')": return B?.Start;
                case "formula('(task.finishvariance(cb))')": return B == null ? null : Days(T.Finish - B.Finish);
                case "formula('(task.startvariance(cb))')": return B == null ? null : Days(T.Start - B.Start);
                case "formula('(int(task.type))')": return T.IsProject ? 4 : Tasks.Exists(c => c.Parent == T.ID) ? 3 : T.Milestone ? 2 : 1;
                case "critical": return T.Critical;
                case "finish": return T.Finish;
                case "start": return T.Start;
                case "etask": return T.Parent;
                case "barandtaskname": return T.Name;
                case "allocations":
                    int[] allocs = Allocations.Where(a => a.Task == T.ID).Select(a => a.Id).ToArray();
                    return allocs.Length == 0 ? null : allocs;
                case "taskorderstring": return string.Join(".", Above(T).Concat(new[] { T }).Select(t => (100000000 + 1000 * (Tasks.Where(s => s.Parent == t.Parent).ToList().IndexOf(t) + 1)).ToString()));
                case "duration": return new RelativeTime(T.DurationHours);
                case "hierarchylevel": return Above(T).Count;
                case "pathname": return string.Concat(Above(T).Select(t => "\\" + t.Name));
                case "overallpercentcomplete": return T.PercentComplete;
                case "wbsname": return T.Wbs;
                case "notes": return T.Notes;
                case "isproject": return T.IsProject;
                case "parents": return Above(T).Select(t => t.ID).ToList();
                default: throw new ArgumentException("Unknown TQL column " + col);
            }
        }

        /// <summary>Elapsed days as working time.</summary>
        private RelativeTime Days(TimeSpan span) { return new RelativeTime(span.TotalDays * HoursPerDay); }

        /// <summary>The tasks above the task, the topmost first.</summary>
        private List<ExpandedTask> Above(ExpandedTask T)
        {
            var L = new List<ExpandedTask>();
            for (ExpandedTask t = Task(T.Parent); t != null; t = Task(t.Parent)) L.Insert(0, t);
            return L;
        }

        private static string[] SplitTopLevel(string text, char sep)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == sep) { parts.Add(text.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(text.Substring(start));
            return parts.ToArray();
        }
    }
}
