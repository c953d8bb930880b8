// Stand-in for the host's automation API (Teamplan type library): the application and its ribbon.
// It keeps the ribbon in memory; a host program shows what it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Teamplan
{
    public enum ppMacroButtonType { ppCSAddInMacroFile = 2 }

    public class Application
    {
        public Project ActiveProject;
        /// <summary>
        /// This stub gives a fixed version string; the running application reports its own version.
        /// </summary>
        public string Version = "15.0.0";
        public CommandBars CommandBars = new CommandBars();
    }

    public class CommandBars
    {
        private readonly List<CommandBar> Bars = new List<CommandBar> { new CommandBar() };
        public CommandBar Item(int index) { return Bars[index]; }
    }

    public class CommandBar
    {
        public RibbonTabs RibbonTabs = new RibbonTabs();
    }

    /// <summary>Positions are indexes into the list; a position past the end appends.</summary>
    public class RibbonTabs : IEnumerable
    {
        private readonly List<RibbonTab> Tabs = new List<RibbonTab>();
        public int Count { get { return Tabs.Count; } }
        public RibbonTab Item(int index) { return Tabs[index]; }
        public IEnumerator GetEnumerator() { return Tabs.GetEnumerator(); }
        public RibbonTab Add(object position) { return Insert(Tabs, new RibbonTab(), position); }

        internal static T Insert<T>(List<T> list, T item, object position)
        {
            int at = position == null ? list.Count : Math.Min(Math.Max(Convert.ToInt32(position), 0), list.Count);
            list.Insert(at, item);
            return item;
        }
    }

    public class RibbonTab
    {
        public string Name = string.Empty;
        public bool Visible;
        public IRibbonGroups RibbonGroups = new RibbonGroups();
    }

    public class RibbonGroups : IRibbonGroups
    {
        private readonly List<RibbonGroup> Groups = new List<RibbonGroup>();
        public int Count { get { return Groups.Count; } }
        public RibbonGroup Item(int index) { return Groups[index]; }
        public IEnumerator GetEnumerator() { return Groups.GetEnumerator(); }
        public RibbonGroup Add(object position) { return RibbonTabs.Insert(Groups, new RibbonGroup(), position); }
    }

    public class RibbonGroup
    {
        public string Name = string.Empty;
        public bool Visible;
        public ICommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBarControls : ICommandBarControls
    {
        private readonly List<CommandBarControl> Controls = new List<CommandBarControl>();
        public int Count { get { return Controls.Count; } }
        public CommandBarControl Item(int index) { return Controls[index]; }
        public IEnumerator GetEnumerator() { return Controls.GetEnumerator(); }

        /// <summary>The control reports its macro with a leading "!".</summary>
        public CommandBarControl AddMacroButton(ppMacroButtonType macrotype, string macrocommand, object position)
        {
            return RibbonTabs.Insert(Controls, new CommandBarControl { Parameter = "!" + macrocommand }, position);
        }
    }

    public class CommandBarControl
    {
        public string Caption = string.Empty;
        public string DescriptionText = string.Empty;
        public bool Visible;
        public string Parameter = string.Empty;
        public string IconFile = string.Empty;

        /// <summary>Loads the icon, so a file that is not an icon is refused.</summary>
        public void SetIconFromFile(string path)
        {
            using (new Icon(path)) { }
            IconFile = path;
        }
    }
}
