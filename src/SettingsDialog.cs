using System;
using System.Windows.Forms;

namespace APPToProcore
{
    /// <summary>
    /// Edits the company URL, the login URL and the two options. OK writes them to the settings,
    /// which are saved when the add-in closes; Log out revokes the token and answers Abort, on
    /// which the main window closes.
    /// </summary>
    public partial class SettingsDialog : Form
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }

        private void SettingsDialog_Load(object sender, EventArgs e)
        {
            txt_URL.Text = Shared.ST.URL;
            txt_LoginURL.Text = Shared.ST.LoginURL;
            chk_AllowSubProjectSelection.Checked = Shared.ST.AllowSubProjectSelection;
            chk_ShowAllEntitledCompanies.Checked = Shared.ST.ShowAllEntitledCompanies;
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            Shared.ST.URL = txt_URL.Text.Trim();
            Shared.ST.LoginURL = txt_LoginURL.Text.Trim();
            Shared.ST.AllowSubProjectSelection = chk_AllowSubProjectSelection.Checked;
            Shared.ST.ShowAllEntitledCompanies = chk_ShowAllEntitledCompanies.Checked;
            Shared.ST.PointEndPoints();
        }

        private async void btn_Logout_Click(object sender, EventArgs e)
        {
            if (await Rest.RevokeToken())
            {
                DialogResult = DialogResult.Abort;
                Close();
            }
        }
    }
}
