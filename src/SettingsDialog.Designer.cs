namespace APPToProcore
{
    partial class SettingsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_URL = new System.Windows.Forms.Label();
            this.txt_URL = new System.Windows.Forms.TextBox();
            this.lbl_LoginURL = new System.Windows.Forms.Label();
            this.txt_LoginURL = new System.Windows.Forms.TextBox();
            this.chk_AllowSubProjectSelection = new System.Windows.Forms.CheckBox();
            this.chk_ShowAllEntitledCompanies = new System.Windows.Forms.CheckBox();
            this.btn_Logout = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_URL
            // 
            this.lbl_URL.AutoSize = true;
            this.lbl_URL.Location = new System.Drawing.Point(12, 15);
            this.lbl_URL.Name = "lbl_URL";
            this.lbl_URL.Text = "Company URL";
            // 
            // txt_URL
            // 
            this.txt_URL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_URL.Location = new System.Drawing.Point(110, 12);
            this.txt_URL.Name = "txt_URL";
            this.txt_URL.Size = new System.Drawing.Size(300, 20);
            this.txt_URL.TabIndex = 0;
            // 
            // lbl_LoginURL
            // 
            this.lbl_LoginURL.AutoSize = true;
            this.lbl_LoginURL.Location = new System.Drawing.Point(12, 41);
            this.lbl_LoginURL.Name = "lbl_LoginURL";
            this.lbl_LoginURL.Text = "Login URL";
            // 
            // txt_LoginURL
            // 
            this.txt_LoginURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_LoginURL.Location = new System.Drawing.Point(110, 38);
            this.txt_LoginURL.Name = "txt_LoginURL";
            this.txt_LoginURL.Size = new System.Drawing.Size(300, 20);
            this.txt_LoginURL.TabIndex = 1;
            // 
            // chk_AllowSubProjectSelection
            // 
            this.chk_AllowSubProjectSelection.AutoSize = true;
            this.chk_AllowSubProjectSelection.Location = new System.Drawing.Point(110, 66);
            this.chk_AllowSubProjectSelection.Name = "chk_AllowSubProjectSelection";
            this.chk_AllowSubProjectSelection.TabIndex = 2;
            this.chk_AllowSubProjectSelection.Text = "Allow sub-project selection";
            // 
            // chk_ShowAllEntitledCompanies
            // 
            this.chk_ShowAllEntitledCompanies.AutoSize = true;
            this.chk_ShowAllEntitledCompanies.Location = new System.Drawing.Point(110, 90);
            this.chk_ShowAllEntitledCompanies.Name = "chk_ShowAllEntitledCompanies";
            this.chk_ShowAllEntitledCompanies.TabIndex = 3;
            this.chk_ShowAllEntitledCompanies.Text = "Show all entitled companies";
            // 
            // btn_Logout
            // 
            this.btn_Logout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_Logout.Location = new System.Drawing.Point(12, 124);
            this.btn_Logout.Name = "btn_Logout";
            this.btn_Logout.Size = new System.Drawing.Size(75, 23);
            this.btn_Logout.TabIndex = 6;
            this.btn_Logout.Text = "Log out";
            this.btn_Logout.UseVisualStyleBackColor = true;
            this.btn_Logout.Click += new System.EventHandler(this.btn_Logout_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_OK.Location = new System.Drawing.Point(254, 124);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(75, 23);
            this.btn_OK.TabIndex = 4;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(335, 124);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 5;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(422, 159);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Logout);
            this.Controls.Add(this.chk_ShowAllEntitledCompanies);
            this.Controls.Add(this.chk_AllowSubProjectSelection);
            this.Controls.Add(this.txt_LoginURL);
            this.Controls.Add(this.lbl_LoginURL);
            this.Controls.Add(this.txt_URL);
            this.Controls.Add(this.lbl_URL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Procore settings";
            this.Load += new System.EventHandler(this.SettingsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbl_URL;
        private System.Windows.Forms.TextBox txt_URL;
        private System.Windows.Forms.Label lbl_LoginURL;
        private System.Windows.Forms.TextBox txt_LoginURL;
        private System.Windows.Forms.CheckBox chk_AllowSubProjectSelection;
        private System.Windows.Forms.CheckBox chk_ShowAllEntitledCompanies;
        private System.Windows.Forms.Button btn_Logout;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
