using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security;
using System.Security.Permissions;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using Teamplan;
using Application = Teamplan.Application;

namespace APPToProcore
{
    /// <summary>
    /// Finds or creates the ribbon tab, group and macro button for an add-in, and adds or updates
    /// items in the ribbon help XML file. Every operation reads and writes through the App field,
    /// which UpdateShortcut sets.
    /// </summary>
    public class ToolbarHelper
    {

        /// <summary>
        /// Null until UpdateShortcut runs. While it is null, GetMajorVersion falls back to 14.
        /// </summary>
        private Application App = null; //Teamplan Apllication object.

        /// <summary>
        /// Inputs for the ribbon button. Empty strings mean "not given". The tab and group both
        /// default to "Add-Ins", so several add-ins can share one group.
        /// </summary>
        public class  ToolbarHelperArguments
        {
            public string AddinsPath = "";
            public string ShortcutText = "";
            public string ShortCutTooltip = "";
            public string IconFileName = "";
            public string IconFilePathOptional = "";
            public string TabName = "Add-Ins";
            public string TabGroupName = "Add-Ins";
            /// <summary>
            /// Joined with FunctionName as "AssemblyFileName:FunctionName". That joined string is
            /// the macro target, and it is also the key used to find the button again on later
            /// runs.
            /// </summary>
            public string AssemblyFileName = "";
            public string FunctionName = "";
        };

        /// <summary>
        /// One help panel entry. Empty Help, Filename, URL and MailTo are never written, and they
        /// never overwrite an existing attribute.
        /// </summary>
        public class XMLHelpItem
        {
            #region Constructor

            public XMLHelpItem()
            { }

            #endregion

            public string Caption = "";
            public string Description = "";
            public string Type = "";
            public string Help = "";
            public string Filename = "";
            public string URL = ""; //uses caps URL for a reason due to Powerproject syntax
            public string MailTo = "";
            /// <summary>
            /// Written on every call, so an existing entry is reset to "1" unless the caller sets a
            /// value.
            /// </summary>
            public string IconID = "1";//Optional
        }

        /// <summary>
        /// Check exits, create or update function for Addon button on Ribbon on every Access the Addon
        /// </summary>
        public CommandBarControl UpdateShortcut(Application APPApplication, ToolbarHelperArguments Args)
        {
            // Must be set before AssertShortcut, because tab lookup dereferences App.
            App = APPApplication;
            return AssertShortcut(Args);
        }
        /// <summary>
        /// Add help entry to addin backstage
        /// </summary>
        /// <param name="HelpItem">Relevant set content controls</param>
        /// <param name="GroupName">Name of help group</param>
        public void AddHelptoBackstage(XMLHelpItem HelpItem, string GroupName)
        {
            // Wraps the single item so that both overloads share one load, update and save path.
            List<XMLHelpItem> HelpItems = new List<XMLHelpItem>(1);
            HelpItems.Add(HelpItem);
            AddHelptoBackstage(HelpItems, GroupName);
        }
        /// <summary>
        /// Add help entry to addin backstage
        /// </summary>
        /// <param name="HelpItems">Relevant set content controls</param>
        /// <param name="GroupName">Name of help group</param>
        public void AddHelptoBackstage(List<XMLHelpItem> HelpItems, string GroupName)
        {
            // Set only when some item actually changed, so an unchanged file is never rewritten.
            bool SaveNeeded = false;
            string HelpXmlPath = string.Empty;
            XmlDocument xmlDoc = null;
            try
            {
                //Get existing XML file used for backstage help
                HelpXmlPath = GetXMLHelpFilePath(true);
                // Returns null when the path is not a file. The next call then throws, and the
                // first catch reports it; SaveNeeded stays false, so nothing is saved.
                xmlDoc = GetHelpXMLDocument(HelpXmlPath);
                // get or create help group then add/update menu items
                XmlElement AddinPanel = AssertHelpPaneGroup(xmlDoc, GroupName);
                // Several items with the same Caption in one list update the same node. The last
                // one wins.
                foreach (XMLHelpItem HelpItem in HelpItems)
                    if (AssertHelpPanelItem(AddinPanel, HelpItem, xmlDoc))
                        SaveNeeded = true;
            }
            catch (Exception Err)
            { ShowMessage(Err.Message, "Error modifying help panel", MessageBoxButtons.OK, MessageBoxIcon.Stop); }
            // Saving is a separate try so a write-permission failure gets its own message. Edits
            // made before an exception in the first block are still saved.
            try
            { if (SaveNeeded) xmlDoc.Save(HelpXmlPath); }
            catch (Exception)
            { ShowMessage("The add-in was unable to save a custom help file.\n You may not have file permissions.\nThe Add-in will work as normal but you will have to locate the user guide manually", "Tool bar Helper Message", MessageBoxButtons.OK, MessageBoxIcon.Stop); }
            xmlDoc = null;
        }
        #region AddtoBackstage Helpers

        /// <summary>
        /// Returns null, after showing a message, when the file is missing. XmlDocument.Load throws
        /// on malformed XML.
        /// </summary>
        private XmlDocument GetHelpXMLDocument(string xmlHelpPath)
        {
            //Verify it exists and points to a file not folder
            if (!File.Exists(xmlHelpPath))
            {
                ShowMessage("Invalid help file path. \n'" + xmlHelpPath + "'", "Tool bar Helper Message", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return null;
            }
            else
            {
                // Declare XML document as nothing until we know file path is valid
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlHelpPath);
                return xmlDoc;
            }
        }

        private XmlElement AssertHelpPaneGroup(XmlDocument xmlDoc, string GroupName)
        {
            // Takes the first "taskpanel" element. If there is none, rootNode is null and
            // AppendChild throws only when a new group has to be created.
            XmlNode rootNode = xmlDoc.GetElementsByTagName("taskpanel")[0];
            XmlNodeList HelpNodes = xmlDoc.GetElementsByTagName("group");
            // Matching on Caption is exact and case-sensitive. A "group" element without a Caption
            // attribute throws a NullReferenceException here.
            foreach (XmlElement Node in HelpNodes)
                if (Node.Attributes["Caption"].Value == GroupName)
                    return Node;
            //Didn't find one - create a new one
            XmlElement xmlNewNode = xmlDoc.CreateElement("group");
            xmlNewNode.SetAttribute("ContentType", "static");
            xmlNewNode.SetAttribute("Caption", GroupName);
            rootNode.AppendChild(xmlNewNode);
            return xmlNewNode;
        }

        /// <summary>
        /// Renames the first group whose Caption matches exactly. Returns null when none matches,
        /// and leaves the document unchanged.
        /// </summary>
        private XmlElement RenameGroup(XmlDocument xmlDoc, string OldGroupName, string NewGroupName)
        {
            XmlNode rootNode = xmlDoc.GetElementsByTagName("taskpanel")[0];
            XmlNodeList HelpNodes = xmlDoc.GetElementsByTagName("group");
            foreach (XmlElement Node in HelpNodes)
                if (Node.Attributes["Caption"].Value == OldGroupName)
                {
                    Node.SetAttribute("Caption", NewGroupName);
                    return Node;
                }
            return null;
        }
        /// <summary>
        /// Add or update help item in provided help Group
        /// </summary>
        /// <param name="helpGroup">group to add item to</param>
        /// <param name="helpItem">item to be amended or added</param>
        /// <param name="xmlDoc">xml help document</param>
        /// <returns>true if aa change to document</returns>
        private bool AssertHelpPanelItem(XmlElement helpGroup, XMLHelpItem helpItem, XmlDocument xmlDoc)
        {
            bool SaveNeeded = false;
            // Assumes every child of the group is an element carrying Caption, Description, Type
            // and IconId. A missing attribute throws when it is compared.
            foreach (XmlElement Node in helpGroup)
            {
                //Search for matching caption
                if (Node.Attributes["Caption"].Value == helpItem.Caption)
                {
                    //Found so assert correct values 
                    if (Node.Attributes["Description"].Value != helpItem.Description)
                    {
                        Node.SetAttribute("Description", helpItem.Description);
                        SaveNeeded = true;
                    }

                    if (Node.Attributes["Type"].Value != helpItem.Type)
                    {
                        Node.SetAttribute("Type", helpItem.Type);
                        SaveNeeded = true;
                    }

                    // Help, Filename, Url and MailTo are compared only when the incoming value is
                    // non-empty. A missing attribute reads as empty, so it is added.
                    if (helpItem.Help != string.Empty) if (Node.GetAttribute("Help") != helpItem.Help)
                    {
                        Node.SetAttribute("Help", helpItem.Help);
                        SaveNeeded = true;
                    }

                    if (helpItem.Filename != string.Empty) if (Node.GetAttribute("Filename") != helpItem.Filename)
                    {
                        Node.SetAttribute("Filename", helpItem.Filename);
                        SaveNeeded = true;
                    }

                    //Caps Url refers to a powerproject Node attribute !!
                    if (helpItem.URL != string.Empty) if (Node.GetAttribute("Url") != helpItem.URL)
                    {
                        Node.SetAttribute("Url", helpItem.URL);
                        SaveNeeded = true;
                    }

                    if (helpItem.MailTo != string.Empty) if (Node.GetAttribute("MailTo") != helpItem.MailTo)
                    {
                        Node.SetAttribute("MailTo", helpItem.MailTo);
                        SaveNeeded = true;
                    }

                    if (Node.Attributes["IconId"].Value != helpItem.IconID)
                    {
                        Node.SetAttribute("IconId", helpItem.IconID);
                        SaveNeeded = true;
                    }
                    // Only the first node with a matching caption is updated.
                    return SaveNeeded;
                }
            }

            //No node found so create one
            XmlElement xmlNewNode = xmlDoc.CreateElement("HelpItem");

            xmlNewNode.SetAttribute("Caption", helpItem.Caption);
            xmlNewNode.SetAttribute("Description", helpItem.Description);
            xmlNewNode.SetAttribute("Type", helpItem.Type); if (helpItem.Filename != string.Empty) xmlNewNode.SetAttribute("Filename", helpItem.Filename);
            if (helpItem.Help != string.Empty) xmlNewNode.SetAttribute("Help", helpItem.Help);
            if (helpItem.URL != string.Empty) xmlNewNode.SetAttribute("Url", helpItem.URL);
            if (helpItem.MailTo != string.Empty) xmlNewNode.SetAttribute("MailTo", helpItem.MailTo);
            xmlNewNode.SetAttribute("IconId", helpItem.IconID);
            helpGroup.AppendChild(xmlNewNode);
            return true;
        }

        private DialogResult ShowMessage(string text, string caption = "Tool bar Helper Message", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Error)
        {
            // Display messagebox.
            return MessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>
        /// Get the path of the CSharAddons Folder based on info from the registry and the program data directory
        /// </summary>
        public string GetCSharpAddonsPath()
        {
            // Any failure while reading the registry, including a missing key (Reg is null) or a
            // missing value, falls through to the default folder.
            try
            {
                //get user option from registry
                /* v15.1*/
                RegistryKey Reg = Registry.CurrentUser.OpenSubKey(@"Software\Asta\Powerproject Teamplan\1.0\Paths7");
                //open the key in read mode
                //AddEndSlash just appends a "\" if not on the end of the path

                //V14 above becomes "1.0\Paths6"
                string Path = AddEndSlash(Reg.GetValue("CSharpAddinPath").ToString());//C#Addin Path
                Reg.Close();
                return Path;
            }
            catch (Exception Err) //AstaKey registry not found
            {
                ShowMessage(Err.Message, "Unable to read user registry - GetCSharpAddonsPath", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                //revert to Common App data as option not set
                string Default = AddEndSlash(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)) + "Asta Powerproject\\Addons\\";
                // The "Asta Powerproject" folder is preferred. Version 15 or later switches to
                // "Powerproject" only when the former is absent. The returned folder may still not
                // exist.
                if (!System.IO.Directory.Exists(Default))
                {
                    //Needed for addins running against v15 or later
                    if (GetMajorVersion(App) >= 15)
                        Default = AddEndSlash(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)) + "Powerproject\\Addons\\";
                }
                return Default;
            }

        }
        /* Get major version as integer i.e 14.1.3 would return 14 */
        private int GetMajorVersion(Application App)
        {
            // Null App, or an empty version string, is treated as version 14. Example: "15.2.1"
            // gives 15.
            if (App == null) return 14;
            string VersionNo = App.Version; //v12,13,14,15 supported by App.Version
            if (string.IsNullOrEmpty(VersionNo)) return 14;
            string[] Items = VersionNo.Split('.');
            // The first segment must parse as a 16-bit integer, or this throws.
            return System.Convert.ToInt16(Items[0]);
        }

        /// <summary>
        /// Just appends a "\" if not on the completed path
        /// </summary>
        private string AddEndSlash(string Path)
        {
            // Example: "C:\\Data" becomes "C:\\Data\\", and "C:\\Data\\" is unchanged. A null Path
            // throws.
            return Path + (Path.EndsWith("\\") ? "" : "\\");
        }

        /// <summary>
        /// XML Help file is normally the default Asta Powerproject ribbon_help.xml HOWEVER it can be overridden by navigating to...
        /// options/Powerproject(Teamplan Award)Preferences/Miscellaneous/Alternate Help Contents/Help Content Ribbon on which the Addin writer can dictate by setting Redirect to true
        /// it can be reached in the registry at 
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Asta\Powerproject TeamPlan\1.0\Misc\DynHelpRibbon
        /// </summary>
        /// <param name="Redirect">Redirect to common App Data if default incorrect and if user options not set</param>
        /// <returns></returns>
        private string GetXMLHelpFilePath(bool Redirect)
        {
            //LocalMachine read access is usually available
            string XMLHelpPath = string.Empty;
            try
            {
                // If the install path lookup fails it returns "", and the default then becomes the
                // relative name "ribbon_help.xml".
                XMLHelpPath = GetPowerprojectApplicationPath() + "ribbon_help.xml";
                // The key is opened for reading, which needs no elevation; it is reopened writable
                // only to set the redirect.
                const string MiscKey = @"SOFTWARE\Asta\PowerProject TeamPlan\1.0\Misc\";
                RegistryKey Reg = Registry.LocalMachine.OpenSubKey(MiscKey);
                if (!RegEntryExists(Reg, "DynHelpRibbon"))
                {
                    //either permission failure or not found - start with the default
                    if (Redirect)
                    {
                        //Go for write mode
                        try
                        {
                            //If not already there Create path
                            string AstaSharedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Asta Powerproject";
                            // For version 15 or later, "Powerproject" is used only when "Asta
                            // Powerproject" is missing. That folder is then created if needed.
                            if (GetMajorVersion(App) >= 15)
                            {
                                if (!Directory.Exists(AstaSharedPath))
                                    AstaSharedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Powerproject";
                            }
                            if (!Directory.Exists(AstaSharedPath)) Directory.CreateDirectory(AstaSharedPath);
                            //If not already there Create file
                            if (!File.Exists(AstaSharedPath + "\\ribbon_help.xml")) File.Copy(XMLHelpPath, AstaSharedPath + "\\ribbon_help.xml");
                            // Create a new value using the current value as the default.
                            Reg?.Close();
                            Reg = Registry.LocalMachine.OpenSubKey(MiscKey, true);
                            Reg.SetValue("DynHelpRibbon", AstaSharedPath + "\\ribbon_help.xml", RegistryValueKind.String);
                        }
                        catch (Exception Err)
                        { //Cant write to all User Or File so Asta settings read onlyORsomething bad
                            ShowMessage("Unable to set alternate location for ribbon_Help.xml", Err.Message, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            Reg?.Close();
                            return XMLHelpPath; //default
                        }
                    }
                    else
                    {
                        Reg?.Close();
                        return XMLHelpPath; //default
                    }
                }
                // Reaching this line with Reg null throws, and the outer catch returns the
                // default.
                string Path = Reg.GetValue("DynHelpRibbon").ToString();
                Reg.Close();
                // make sure file is there
                if (!File.Exists(Path))
                    File.Copy(XMLHelpPath, Path);
                return Path;
            }
            catch (Exception Err) //AstaKey registry not found
            {
                ShowMessage(Err.Message, "Unable to read user registry", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return XMLHelpPath; //default
            }
        }

        private bool CurrentUserHasWritePermission(string path)
        {
            // This method checks if the current domain is granted full file access to the specified path.

            PermissionSet permissions = new PermissionSet(PermissionState.None);
            FileIOPermission regPermission = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
            permissions.AddPermission(regPermission);

            return permissions.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet);
        }

        /// <summary>
        /// A null key counts as "not present". Matching is exact, using ordinal string equality.
        /// </summary>
        private bool RegEntryExists(RegistryKey Key, string Name)
        {
            if (Key == null) return false;

            // Get the value names of the key
            string[] subKeyNames = Key.GetValueNames();
            foreach (string keyName in subKeyNames)
            {
                // Check if the value exists
                if (keyName == Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the Asta/Teamplan/powerproject path from the registry otherwise return an empty string
        /// </summary>
        /// <returns>return path that ends in "\"</returns>
        public string GetPowerprojectApplicationPath()
        {
            try
            {
                //read install path from registry - HOWEVER NB on WIN 64 this is represented in the WOW6432Node Hive (unlike HKEY_USERS)
                RegistryKey Reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AstaPowerproject.exe", false);//open the key in read mode
                // Expected to end in "\\", since callers append a file name directly. A missing
                // key makes Reg null, and the catch returns "".
                string Path = Reg.GetValue("Path").ToString();
                Reg.Close();
                return Path;
            }
            catch (Exception Err) //AstaKey registry not found
            {
                ShowMessage(Err.Message, "Unable to read user registry - GetPowerprojectApplicationPath", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return string.Empty;
            }
        }

        /// <summary>
        /// Add a button to the toolbar based on the path and file name of the currently loaded Csharp enabled dll
        /// </summary>
        /// <param name="Args">toolbar properties</param>
        /// <returns>New shortcut object</returns>
        private CommandBarControl AssertShortcut(ToolbarHelperArguments Args)
        {
            //Get context tab that represents the ribbonbar
            RibbonTab RTab = AssertNamedTab(Args.TabName, App);
            // Visibility is forced on every call, so a tab or group the user hid reappears.
            RTab.Visible = true;
            //get tab grooup
            RibbonGroup RGrp = AssertNamedGroup(Args.TabGroupName, RTab);
            RGrp.Visible = true;
            //construct macro name
            string Target = Args.AssemblyFileName + ":" + Args.FunctionName;
            //using the regular ribbon use command bar methodology - first check for existing
            CommandBarControl butn = FindExistingShortcut(Target, RGrp);
            //if not found must be first usage so create
            if (butn == null)
            {
                // The Target string must match what FindExistingShortcut compares against. The
                // control reports it with a leading "!".
                butn = RGrp.Controls.AddMacroButton(ppMacroButtonType.ppCSAddInMacroFile, Target, 1);
                butn.Caption = Args.ShortcutText;
                butn.DescriptionText = Args.ShortCutTooltip;
                //add icon to the button needs to be 32*32 px
                AddorUPdateIcon(Args, butn);
                //Finally make the button visible
                butn.Visible = true;
            }
            else //Update text and icon in case we are running an updated version of the addin
            {
                // Existing buttons are refreshed on every run, so a changed caption, tooltip or
                // icon takes effect without creating a duplicate.
                butn.Caption = Args.ShortcutText;
                butn.DescriptionText = Args.ShortCutTooltip;
                AddorUPdateIcon(Args, butn);
            }
            return butn;
        }

        /// <summary>
        /// Get existing tab or create new one
        /// </summary>
        private RibbonTab AssertNamedTab(string Name, Application App)
        {
            // Only the first command bar (index 0) is searched. The first tab with a matching name
            // wins.
            foreach (RibbonTab tab in App.CommandBars.Item(0).RibbonTabs)
                if (tab.Name == Name)
                    return tab;
            //Else create new
            // Count is passed as the position so that the new tab goes after the existing ones.
            RibbonTab Tabby = App.CommandBars.Item(0).RibbonTabs.Add(App.CommandBars.Item(0).RibbonTabs.Count);
            Tabby.Name = Name;
            Tabby.Visible = true;
            return Tabby;
        }

        /// <summary>
        /// Get existing group or create new one
        /// </summary>
        private RibbonGroup AssertNamedGroup(string Name, RibbonTab ParentTab)
        {
            //Determine if we need to create or is it there already ? 
            foreach (RibbonGroup Group in ParentTab.RibbonGroups)
                if (Group.Name == Name)
                    return Group;
            //Else Make this up
            RibbonGroup Gp = ParentTab.RibbonGroups.Add(ParentTab.RibbonGroups.Count);
            Gp.Name = Name;
            Gp.Visible = true;
            return Gp;
        }
        /// <summary>
        /// Determine if we need to create or is it there already ? We base this on a match between any existing BUTTON.Params and the functioon name we are adding
        /// </summary>
        private CommandBarControl FindExistingShortcut(string TargetName, RibbonGroup Grp)
        {
            //Search the controls within this tab
            foreach (CommandBarControl Cntl in Grp.Controls)
                //Parameter holds the assembly path and name
                if (Cntl.Parameter == "!" + TargetName)
                    return Cntl;
            //nope 
            return null;

        }

        /// <summary>
        /// Attempt to construct full icon file path with optional path parameters and the configuration path parameters from the registry
        /// </summary>
        private void AddorUPdateIcon(ToolbarHelperArguments Args, CommandBarControl butn)
        {
            try
            {
                //Indicate shortcut has no icon
                if (Args.IconFileName == string.Empty)
                    return;
                // Only ".ico" file names, with case-sensitive matching, are accepted. Anything
                // else, or a missing file, leaves the current icon unchanged.
                if (!Args.IconFileName.EndsWith(".ico"))
                    return;

                // If both paths are empty, FullPath is just the file name, resolved against the
                // current directory.
                string FullPath = ConstructVaildPath(Args.IconFilePathOptional, Args.AddinsPath);
                FullPath += Args.IconFileName;

                if (!File.Exists(FullPath))
                    return;
                // Should find icon in Powerproject Addons folder (built in)
                butn.SetIconFromFile(FullPath);
            }
            catch (Exception Err)
            { ShowMessage(Err.Message, "Error adding icon to shortcut", MessageBoxButtons.OK, MessageBoxIcon.Stop); }

        }
        /// <summary>
        /// Add terminator or use standard path
        /// </summary>
        private string ConstructVaildPath(string OptionPath, string StandardPath)
        {
            string Path = ConstructPath(OptionPath, StandardPath);
            if (Path == string.Empty)
                return string.Empty;
            else
                return AddEndSlash(Path);
        }
        /// <summary>
        /// Create path from optional setting and standard
        /// </summary>
        private string ConstructPath(string OptionPath, string StandardPath)
        {
            // Example: OptionPath "..\\Icons\\" with StandardPath "C:\\Addins\\" gives
            // "C:\\Addins\\Icons\\". Every "..\\" becomes "\\", so this does not go up a level.
            if (OptionPath == string.Empty)
                return StandardPath;
            else if (!isRelativePath(OptionPath))
                return OptionPath;
            else
                return RemoveFinalPathSeperator(StandardPath) + ConvertRelativeToAbsolute(OptionPath);
        }

        /// <summary>
        /// if it starts with ..\ it denotes a single upper directory
        /// </summary>
        private string ConvertRelativeToAbsolute(string Path)
        {
            // Replaces every "..\\", not only the leading one.
            return Path.Replace("..\\", "\\");
        }

        private string RemoveFinalPathSeperator(string Path)
        {
            if (!Path.EndsWith("\\"))
                return Path;
            return Path.Substring(0, Path.Length - 1);
        }

        /// <summary>
        /// If Path starts with ..\ it denotes a single upper directory
        /// </summary>
        private bool isRelativePath(string Path)
        {
            // Only the "..\\" prefix counts as relative. "Icons\\" is returned as-is, unchanged.
            return (Path.StartsWith("..\\"));
        }

        #endregion

    }
}
