namespace APPToProcore
{
    partial class frmMain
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.PB1 = new System.Windows.Forms.ProgressBar();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.lsv_log = new System.Windows.Forms.ListView();
            this.Type = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Title = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Comment = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ctm_log = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imglstLog = new System.Windows.Forms.ImageList(this.components);
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.Macro_serial_Number = new System.Windows.Forms.Label();
            this.lbl_pc_Company = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbo_companies = new System.Windows.Forms.ComboBox();
            this.cbo_Projects = new System.Windows.Forms.ComboBox();
            this.lbl_SubProjCaption = new System.Windows.Forms.Label();
            this.cbo_SubProject = new System.Windows.Forms.ComboBox();
            this.btn_settings = new System.Windows.Forms.Button();
            this.btn_help = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ctm_log.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PB1
            // 
            resources.ApplyResources(this.PB1, "PB1");
            this.PB1.Maximum = 30;
            this.PB1.Name = "PB1";
            // 
            // lbl_Status
            // 
            resources.ApplyResources(this.lbl_Status, "lbl_Status");
            this.lbl_Status.Name = "lbl_Status";
            // 
            // lsv_log
            // 
            this.lsv_log.Activation = System.Windows.Forms.ItemActivation.OneClick;
            resources.ApplyResources(this.lsv_log, "lsv_log");
            this.lsv_log.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Type,
            this.Title,
            this.Comment});
            this.tableLayoutPanel1.SetColumnSpan(this.lsv_log, 2);
            this.lsv_log.ContextMenuStrip = this.ctm_log;
            this.lsv_log.FullRowSelect = true;
            this.lsv_log.GridLines = true;
            this.lsv_log.HideSelection = false;
            this.lsv_log.MultiSelect = false;
            this.lsv_log.Name = "lsv_log";
            this.lsv_log.ShowGroups = false;
            this.lsv_log.SmallImageList = this.imglstLog;
            this.lsv_log.UseCompatibleStateImageBehavior = false;
            this.lsv_log.View = System.Windows.Forms.View.Details;
            this.lsv_log.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lsv_log_KeyDown);
            this.lsv_log.Resize += new System.EventHandler(this.lsv_log_Resize);
            // 
            // Type
            // 
            resources.ApplyResources(this.Type, "Type");
            // 
            // Title
            // 
            resources.ApplyResources(this.Title, "Title");
            // 
            // Comment
            // 
            resources.ApplyResources(this.Comment, "Comment");
            // 
            // ctm_log
            // 
            this.ctm_log.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.ctm_log.Name = "ctm_log";
            resources.ApplyResources(this.ctm_log, "ctm_log");
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // imglstLog
            // 
            this.imglstLog.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstLog.ImageStream")));
            this.imglstLog.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstLog.Images.SetKeyName(0, "Error-16.png");
            this.imglstLog.Images.SetKeyName(1, "Warning-16.png");
            this.imglstLog.Images.SetKeyName(2, "info.png");
            this.imglstLog.Images.SetKeyName(3, "OK-16t.png");
            this.imglstLog.Images.SetKeyName(4, "Question.ico");
            // 
            // btn_OK
            // 
            resources.ApplyResources(this.btn_OK, "btn_OK");
            this.btn_OK.Image = global::APPToProcore.Properties.Resources.Tick_Green_16x16;
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Close
            // 
            resources.ApplyResources(this.btn_Close, "btn_Close");
            this.btn_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Close.Image = global::APPToProcore.Properties.Resources._1385_Disable_16x16_72;
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // Macro_serial_Number
            // 
            resources.ApplyResources(this.Macro_serial_Number, "Macro_serial_Number");
            this.Macro_serial_Number.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Macro_serial_Number.Name = "Macro_serial_Number";
            // 
            // lbl_pc_Company
            // 
            resources.ApplyResources(this.lbl_pc_Company, "lbl_pc_Company");
            this.lbl_pc_Company.Name = "lbl_pc_Company";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbo_companies
            // 
            resources.ApplyResources(this.cbo_companies, "cbo_companies");
            this.cbo_companies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo_companies.FormattingEnabled = true;
            this.cbo_companies.Name = "cbo_companies";
            this.cbo_companies.SelectedIndexChanged += new System.EventHandler(this.cbo_companies_SelectedIndexChanged);
            // 
            // cbo_Projects
            // 
            resources.ApplyResources(this.cbo_Projects, "cbo_Projects");
            this.cbo_Projects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo_Projects.FormattingEnabled = true;
            this.cbo_Projects.Name = "cbo_Projects";
            this.cbo_Projects.SelectionChangeCommitted += new System.EventHandler(this.cbo_Projects_SelectedIndexChanged);
            // 
            // lbl_SubProjCaption
            // 
            resources.ApplyResources(this.lbl_SubProjCaption, "lbl_SubProjCaption");
            this.lbl_SubProjCaption.Name = "lbl_SubProjCaption";
            // 
            // cbo_SubProject
            // 
            resources.ApplyResources(this.cbo_SubProject, "cbo_SubProject");
            this.cbo_SubProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo_SubProject.FormattingEnabled = true;
            this.cbo_SubProject.Name = "cbo_SubProject";
            this.cbo_SubProject.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbo_SubProject.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbo_SubProject_DrawItem);
            this.cbo_SubProject.SelectedIndexChanged += new System.EventHandler(this.cbo_SubProject_SelectedIndexChanged);
            // 
            // btn_settings
            // 
            resources.ApplyResources(this.btn_settings, "btn_settings");
            this.btn_settings.Image = global::APPToProcore.Properties.Resources.Cog_2_16_n_p8;
            this.btn_settings.Name = "btn_settings";
            this.btn_settings.UseVisualStyleBackColor = true;
            this.btn_settings.Click += new System.EventHandler(this.btn_settings_Click);
            // 
            // btn_help
            // 
            resources.ApplyResources(this.btn_help, "btn_help");
            this.btn_help.Image = global::APPToProcore.Properties.Resources.info;
            this.btn_help.Name = "btn_help";
            this.btn_help.UseVisualStyleBackColor = true;
            this.btn_help.Click += new System.EventHandler(this.btn_help_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cbo_companies, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbo_Projects, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbo_SubProject, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbl_pc_Company, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbl_SubProjCaption, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lsv_log, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // frmMain
            // 
            this.AcceptButton = this.btn_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Close;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btn_help);
            this.Controls.Add(this.btn_settings);
            this.Controls.Add(this.Macro_serial_Number);
            this.Controls.Add(this.lbl_Status);
            this.Controls.Add(this.PB1);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_OK);
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ctm_log.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar PB1;
        private System.Windows.Forms.Button btn_Close;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Label lbl_Status;
        internal System.Windows.Forms.ListView lsv_log;
        internal System.Windows.Forms.ColumnHeader Type;
        internal System.Windows.Forms.ColumnHeader Title;
        internal System.Windows.Forms.ColumnHeader Comment;
        internal System.Windows.Forms.ImageList imglstLog;
        private System.Windows.Forms.Label Macro_serial_Number;
        private System.Windows.Forms.ContextMenuStrip ctm_log;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.Label lbl_pc_Company;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbo_companies;
        private System.Windows.Forms.ComboBox cbo_Projects;
        private System.Windows.Forms.Label lbl_SubProjCaption;
        private System.Windows.Forms.ComboBox cbo_SubProject;
        private System.Windows.Forms.Button btn_settings;
        private System.Windows.Forms.Button btn_help;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
