using System;
using AddIn;
using Teamplan;
using Shared;
using System.Windows.Forms;
using System.Collections.Generic;

namespace APPToProcore
{
    /// <summary>
    /// The host hands over the application in ApplicationStart, and only there is tpApp set; Load
    /// and Execute both pass tpApp on, so until ApplicationStart has run they pass null.
    /// </summary>
    public class AddinMain : IElecosoftAPPAddIn
    {
        private Teamplan.Application tpApp = null;

        // define a string variable to get the Addon name
        private string AddonName = "Picks up the class name space for messaging";

        // completes the loading of the addin      
        public void Load()
        {
            // Class that builds the ribbon 1.0 or 2.0 shortcut
            ToolbarHelper tBH = new ToolbarHelper();

            //This defines the toolbar short into the "add-ins" of the app pasing in details from this call (ribbon 1.0 or 2.0 depending on the parameters needed)
            AddToolbarShortCuts(tBH);

            // adds the add-in's entries to the host's help panel
            AddHelpEntries(tBH);
        }

        private void AddToolbarShortCuts(ToolbarHelper tBH)
        {
            ToolbarHelper.ToolbarHelperArguments ToolArgs = new ToolbarHelper.ToolbarHelperArguments();

            // The full path of the dll or the .cs folder without addon name.
            ToolArgs.AddinsPath = tBH.GetCSharpAddonsPath();

            // The addon name wit hout path or .cd or .dll so the system can find it
            ToolArgs.AssemblyFileName = "APPToProcore";

            // The Addons ribbon tab name
            ToolArgs.TabGroupName = "Integrations";

            // The addon group within the ribbon tab.
            ToolArgs.TabName = "Add-Ins";

            // The user friendly name for the button
            ToolArgs.ShortcutText = "Upload to Procore";

            // The user friendly tool tip for the button
            ToolArgs.ShortCutTooltip = "Creates or updates the current project as a Procore task list."; ;

            // The icon file name, relative to the addins path.
            ToolArgs.IconFileName = @"Procore\ProcoreIcon.ico";

            // Update the short cut in the parent application.
            tBH.UpdateShortcut(tpApp, ToolArgs);
        }



        // method fired so the code can retieve the parent application from the passed reference
        public void ApplicationStart(object application)
        {
            // The "as" cast gives null rather than throwing when the object is not a
            // Teamplan.Application, and that null then reaches the ribbon helper and the form.
            tpApp = application as Teamplan.Application;

            // using the debug console using this object. Send text gets written to console
            AddonName = this.GetType().Name;
        }

        // Provides the method that will allow us to start ribbon functions etc
        public void Execute(string function_data)
        {
            // make sure the settings file is loaded
            Shared.ST.LoadSettings();
            // start the form
            frmMain frm = new frmMain(tpApp);
            // ShowDialog blocks until the form closes, so the settings are saved only after
            // everything the form changed.
            frm.ShowDialog();
            frm.Dispose();
            // save the settings
            Shared.ST.SaveSettings();
        }
        // Method that shows a message box with a passed message string
        private DialogResult ShowMessage(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Error)
        { // Displays a MessageBox using the Error icon.  
            // An empty caption falls back to AddonName, which holds the placeholder text until
            // ApplicationStart sets it to the class name.
            if(caption == string.Empty) caption = AddonName;
            return MessageBox.Show(text, caption, buttons, icon);
        }

        // void method that builds the items added to
        private void AddHelpEntries(ToolbarHelper tbh)
        {
            // All entries go in one list and one call, because each AddHelptoBackstage call
            // replaces what was written before.
            List<ToolbarHelper.XMLHelpItem> helpEntries = new List<ToolbarHelper.XMLHelpItem>();

            // help menu entries test using Dynamic help
            helpEntries.Add(DefineHelpItemTest_LocalFile(tbh));

            // addeds since it will over write the first time (the list object was getting over writted in the xml file json list file reads
            tbh.AddHelptoBackstage(helpEntries, "AddIns");
        }

        private ToolbarHelper.XMLHelpItem DefineHelpItemTest_LocalFile(ToolbarHelper tbh)
        {
            ToolbarHelper.XMLHelpItem hlpItem = new ToolbarHelper.XMLHelpItem();
            hlpItem.Caption = "Local file test";
            hlpItem.Description = "can be full path or if just filename assumes same folder as ribbon_Help.xml";
            hlpItem.Type = "file";
            // The subfolder is appended straight onto the add-ins path, so that path has to end
            // with a separator.
            hlpItem.Filename = tbh.GetCSharpAddonsPath() + @"Dynamic Help Test\TestHelp.pdf";
            hlpItem.IconID = "1"; // same as in the NGT file

            return hlpItem;
        }
    }
}
