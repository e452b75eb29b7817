namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    partial class CyBootLoaderHost
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyBootLoaderHost));
            this.m_txtLog = new System.Windows.Forms.RichTextBox();
            this.m_lblFile = new System.Windows.Forms.Label();
            this.m_grpIfaceOptions = new System.Windows.Forms.Panel();
            this.m_menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuClear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuVerify = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuEraseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuAbort = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuTopics = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuReference = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.m_statusStrip = new System.Windows.Forms.StatusStrip();
            this.m_lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_progressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.m_lblPorts = new System.Windows.Forms.Label();
            this.m_txtFile = new System.Windows.Forms.TextBox();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_lblLog = new System.Windows.Forms.Label();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_btnOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnProgram = new System.Windows.Forms.ToolStripButton();
            this.m_btnVerify = new System.Windows.Forms.ToolStripButton();
            this.m_btnEraseAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnAbort = new System.Windows.Forms.ToolStripButton();
            this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_lblActiveApp = new System.Windows.Forms.Label();
            this.m_cboxActiveApp = new System.Windows.Forms.ComboBox();
            this.lblScrtKeyHex = new System.Windows.Forms.Label();
            this.m_txtboxScrtKey5 = new System.Windows.Forms.TextBox();
            this.m_txtboxScrtKey4 = new System.Windows.Forms.TextBox();
            this.m_txtboxScrtKey3 = new System.Windows.Forms.TextBox();
            this.m_txtboxScrtKey2 = new System.Windows.Forms.TextBox();
            this.m_btnBrowse = new System.Windows.Forms.Button();
            this.m_txtboxScrtKey1 = new System.Windows.Forms.TextBox();
            this.m_chkboxUseScrtKey = new System.Windows.Forms.CheckBox();
            this.m_txtboxScrtKey0 = new System.Windows.Forms.TextBox();
            this.m_btnFilters = new System.Windows.Forms.Button();
            this.m_pnlPorts = new System.Windows.Forms.Panel();
            this.m_menuStrip.SuspendLayout();
            this.m_statusStrip.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_txtLog
            // 
            resources.ApplyResources(this.m_txtLog, "m_txtLog");
            this.m_txtLog.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_txtLog.Name = "m_txtLog";
            this.m_txtLog.ReadOnly = true;
            this.m_txtLog.TabStop = false;
            // 
            // m_lblFile
            // 
            resources.ApplyResources(this.m_lblFile, "m_lblFile");
            this.m_lblFile.Name = "m_lblFile";
            // 
            // m_grpIfaceOptions
            // 
            resources.ApplyResources(this.m_grpIfaceOptions, "m_grpIfaceOptions");
            this.m_grpIfaceOptions.BackColor = System.Drawing.Color.Transparent;
            this.m_grpIfaceOptions.Name = "m_grpIfaceOptions";
            // 
            // m_menuStrip
            // 
            this.m_menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.actionsToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.m_menuStrip, "m_menuStrip");
            this.m_menuStrip.Name = "m_menuStrip";
            this.m_menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuOpen,
            this.m_menuSave,
            this.m_menuClear,
            this.toolStripMenuItem1,
            this.m_menuExit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // m_menuOpen
            // 
            this.m_menuOpen.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.fileopen;
            this.m_menuOpen.Name = "m_menuOpen";
            resources.ApplyResources(this.m_menuOpen, "m_menuOpen");
            this.m_menuOpen.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // m_menuSave
            // 
            this.m_menuSave.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.save;
            this.m_menuSave.Name = "m_menuSave";
            resources.ApplyResources(this.m_menuSave, "m_menuSave");
            this.m_menuSave.Click += new System.EventHandler(this.m_menuSave_Click);
            // 
            // m_menuClear
            // 
            this.m_menuClear.Name = "m_menuClear";
            resources.ApplyResources(this.m_menuClear, "m_menuClear");
            this.m_menuClear.Click += new System.EventHandler(this.m_menuClear_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // m_menuExit
            // 
            this.m_menuExit.Name = "m_menuExit";
            resources.ApplyResources(this.m_menuExit, "m_menuExit");
            this.m_menuExit.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuProgram,
            this.m_menuVerify,
            this.m_menuEraseAll,
            this.toolStripMenuItem2,
            this.m_menuAbort});
            this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
            resources.ApplyResources(this.actionsToolStripMenuItem, "actionsToolStripMenuItem");
            // 
            // m_menuProgram
            // 
            this.m_menuProgram.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.program;
            this.m_menuProgram.Name = "m_menuProgram";
            resources.ApplyResources(this.m_menuProgram, "m_menuProgram");
            this.m_menuProgram.Click += new System.EventHandler(this.m_btnProgram_Click);
            // 
            // m_menuVerify
            // 
            this.m_menuVerify.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.verify;
            this.m_menuVerify.Name = "m_menuVerify";
            resources.ApplyResources(this.m_menuVerify, "m_menuVerify");
            this.m_menuVerify.Click += new System.EventHandler(this.m_btnVerify_Click);
            // 
            // m_menuEraseAll
            // 
            this.m_menuEraseAll.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.erase;
            this.m_menuEraseAll.Name = "m_menuEraseAll";
            resources.ApplyResources(this.m_menuEraseAll, "m_menuEraseAll");
            this.m_menuEraseAll.Click += new System.EventHandler(this.m_btnEraseAll_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // m_menuAbort
            // 
            this.m_menuAbort.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.abort;
            this.m_menuAbort.Name = "m_menuAbort";
            resources.ApplyResources(this.m_menuAbort, "m_menuAbort");
            this.m_menuAbort.Click += new System.EventHandler(this.m_btnAbort_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuTopics,
            this.m_menuReference,
            this.toolStripMenuItem4,
            this.m_menuAbout});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // m_menuTopics
            // 
            this.m_menuTopics.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.help;
            this.m_menuTopics.Name = "m_menuTopics";
            resources.ApplyResources(this.m_menuTopics, "m_menuTopics");
            this.m_menuTopics.Click += new System.EventHandler(this.m_menuTopics_Click);
            // 
            // m_menuReference
            // 
            this.m_menuReference.Name = "m_menuReference";
            resources.ApplyResources(this.m_menuReference, "m_menuReference");
            this.m_menuReference.Click += new System.EventHandler(this.m_menuReference_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // m_menuAbout
            // 
            this.m_menuAbout.Name = "m_menuAbout";
            resources.ApplyResources(this.m_menuAbout, "m_menuAbout");
            this.m_menuAbout.Click += new System.EventHandler(this.m_menuAbout_Click);
            // 
            // m_statusStrip
            // 
            resources.ApplyResources(this.m_statusStrip, "m_statusStrip");
            this.m_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_lblStatus,
            this.m_progressBar});
            this.m_statusStrip.Name = "m_statusStrip";
            // 
            // m_lblStatus
            // 
            resources.ApplyResources(this.m_lblStatus, "m_lblStatus");
            this.m_lblStatus.Name = "m_lblStatus";
            // 
            // m_progressBar
            // 
            this.m_progressBar.Name = "m_progressBar";
            resources.ApplyResources(this.m_progressBar, "m_progressBar");
            // 
            // m_lblPorts
            // 
            resources.ApplyResources(this.m_lblPorts, "m_lblPorts");
            this.m_lblPorts.Name = "m_lblPorts";
            // 
            // m_txtFile
            // 
            resources.ApplyResources(this.m_txtFile, "m_txtFile");
            this.m_txtFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.m_txtFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.m_txtFile.Name = "m_txtFile";
            // 
            // m_openFileDialog
            // 
            this.m_openFileDialog.FileName = "openFileDialog1";
            resources.ApplyResources(this.m_openFileDialog, "m_openFileDialog");
            // 
            // m_lblLog
            // 
            resources.ApplyResources(this.m_lblLog, "m_lblLog");
            this.m_lblLog.Name = "m_lblLog";
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnOpen,
            this.toolStripSeparator1,
            this.m_btnProgram,
            this.m_btnVerify,
            this.m_btnEraseAll,
            this.toolStripSeparator2,
            this.m_btnAbort});
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.Name = "m_toolStrip";
            // 
            // m_btnOpen
            // 
            this.m_btnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnOpen.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.fileopen;
            resources.ApplyResources(this.m_btnOpen, "m_btnOpen");
            this.m_btnOpen.Name = "m_btnOpen";
            this.m_btnOpen.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_btnProgram
            // 
            this.m_btnProgram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnProgram.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.program;
            resources.ApplyResources(this.m_btnProgram, "m_btnProgram");
            this.m_btnProgram.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.m_btnProgram.Name = "m_btnProgram";
            this.m_btnProgram.Click += new System.EventHandler(this.m_btnProgram_Click);
            // 
            // m_btnVerify
            // 
            this.m_btnVerify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnVerify.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.verify;
            resources.ApplyResources(this.m_btnVerify, "m_btnVerify");
            this.m_btnVerify.Name = "m_btnVerify";
            this.m_btnVerify.Click += new System.EventHandler(this.m_btnVerify_Click);
            // 
            // m_btnEraseAll
            // 
            this.m_btnEraseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnEraseAll.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.erase;
            resources.ApplyResources(this.m_btnEraseAll, "m_btnEraseAll");
            this.m_btnEraseAll.Name = "m_btnEraseAll";
            this.m_btnEraseAll.Click += new System.EventHandler(this.m_btnEraseAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_btnAbort
            // 
            this.m_btnAbort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnAbort.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.abort;
            resources.ApplyResources(this.m_btnAbort, "m_btnAbort");
            this.m_btnAbort.Name = "m_btnAbort";
            this.m_btnAbort.Click += new System.EventHandler(this.m_btnAbort_Click);
            // 
            // m_saveFileDialog
            // 
            this.m_saveFileDialog.DefaultExt = "log";
            this.m_saveFileDialog.FileName = "bootloader_host";
            resources.ApplyResources(this.m_saveFileDialog, "m_saveFileDialog");
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.m_lblActiveApp);
            this.panel1.Controls.Add(this.m_cboxActiveApp);
            this.panel1.Controls.Add(this.lblScrtKeyHex);
            this.panel1.Controls.Add(this.m_txtboxScrtKey5);
            this.panel1.Controls.Add(this.m_txtboxScrtKey4);
            this.panel1.Controls.Add(this.m_txtboxScrtKey3);
            this.panel1.Controls.Add(this.m_txtboxScrtKey2);
            this.panel1.Controls.Add(this.m_btnBrowse);
            this.panel1.Controls.Add(this.m_txtFile);
            this.panel1.Controls.Add(this.m_lblFile);
            this.panel1.Controls.Add(this.m_txtboxScrtKey1);
            this.panel1.Controls.Add(this.m_chkboxUseScrtKey);
            this.panel1.Controls.Add(this.m_txtboxScrtKey0);
            this.panel1.Controls.Add(this.m_lblPorts);
            this.panel1.Controls.Add(this.m_btnFilters);
            this.panel1.Controls.Add(this.m_pnlPorts);
            this.panel1.Controls.Add(this.m_grpIfaceOptions);
            this.panel1.Controls.Add(this.m_txtLog);
            this.panel1.Controls.Add(this.m_lblLog);
            this.panel1.Name = "panel1";
            // 
            // m_lblActiveApp
            // 
            resources.ApplyResources(this.m_lblActiveApp, "m_lblActiveApp");
            this.m_lblActiveApp.Name = "m_lblActiveApp";
            // 
            // m_cboxActiveApp
            // 
            resources.ApplyResources(this.m_cboxActiveApp, "m_cboxActiveApp");
            this.m_cboxActiveApp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboxActiveApp.FormattingEnabled = true;
            this.m_cboxActiveApp.Name = "m_cboxActiveApp";
            // 
            // lblScrtKeyHex
            // 
            resources.ApplyResources(this.lblScrtKeyHex, "lblScrtKeyHex");
            this.lblScrtKeyHex.Name = "lblScrtKeyHex";
            // 
            // m_txtboxScrtKey5
            // 
            resources.ApplyResources(this.m_txtboxScrtKey5, "m_txtboxScrtKey5");
            this.m_txtboxScrtKey5.Name = "m_txtboxScrtKey5";
            // 
            // m_txtboxScrtKey4
            // 
            resources.ApplyResources(this.m_txtboxScrtKey4, "m_txtboxScrtKey4");
            this.m_txtboxScrtKey4.Name = "m_txtboxScrtKey4";
            // 
            // m_txtboxScrtKey3
            // 
            resources.ApplyResources(this.m_txtboxScrtKey3, "m_txtboxScrtKey3");
            this.m_txtboxScrtKey3.Name = "m_txtboxScrtKey3";
            // 
            // m_txtboxScrtKey2
            // 
            resources.ApplyResources(this.m_txtboxScrtKey2, "m_txtboxScrtKey2");
            this.m_txtboxScrtKey2.Name = "m_txtboxScrtKey2";
            // 
            // m_btnBrowse
            // 
            resources.ApplyResources(this.m_btnBrowse, "m_btnBrowse");
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // m_txtboxScrtKey1
            // 
            resources.ApplyResources(this.m_txtboxScrtKey1, "m_txtboxScrtKey1");
            this.m_txtboxScrtKey1.Name = "m_txtboxScrtKey1";
            // 
            // m_chkboxUseScrtKey
            // 
            resources.ApplyResources(this.m_chkboxUseScrtKey, "m_chkboxUseScrtKey");
            this.m_chkboxUseScrtKey.Name = "m_chkboxUseScrtKey";
            this.m_chkboxUseScrtKey.UseVisualStyleBackColor = true;
            this.m_chkboxUseScrtKey.CheckedChanged += new System.EventHandler(this.m_chkboxUseScrtKey_CheckedChanged);
            // 
            // m_txtboxScrtKey0
            // 
            resources.ApplyResources(this.m_txtboxScrtKey0, "m_txtboxScrtKey0");
            this.m_txtboxScrtKey0.Name = "m_txtboxScrtKey0";
            // 
            // m_btnFilters
            // 
            resources.ApplyResources(this.m_btnFilters, "m_btnFilters");
            this.m_btnFilters.Name = "m_btnFilters";
            this.m_btnFilters.UseVisualStyleBackColor = true;
            this.m_btnFilters.Click += new System.EventHandler(this.m_btnFilters_Click);
            // 
            // m_pnlPorts
            // 
            resources.ApplyResources(this.m_pnlPorts, "m_pnlPorts");
            this.m_pnlPorts.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlPorts.Name = "m_pnlPorts";
            // 
            // CyBootLoaderHost
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_statusStrip);
            this.Controls.Add(this.m_menuStrip);
            this.MainMenuStrip = this.m_menuStrip;
            this.Name = "CyBootLoaderHost";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CyBootLoaderHost_FormClosing);
            this.m_menuStrip.ResumeLayout(false);
            this.m_menuStrip.PerformLayout();
            this.m_statusStrip.ResumeLayout(false);
            this.m_statusStrip.PerformLayout();
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox m_txtLog;
        private System.Windows.Forms.Label m_lblFile;
        private System.Windows.Forms.Panel m_grpIfaceOptions;
        private System.Windows.Forms.MenuStrip m_menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_menuOpen;
        private System.Windows.Forms.ToolStripMenuItem m_menuEraseAll;
        private System.Windows.Forms.ToolStripMenuItem m_menuVerify;
        private System.Windows.Forms.ToolStripMenuItem m_menuProgram;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem m_menuAbort;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem m_menuExit;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_menuTopics;
        private System.Windows.Forms.ToolStripMenuItem m_menuAbout;
        private System.Windows.Forms.StatusStrip m_statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel m_lblStatus;
        private System.Windows.Forms.ToolStripProgressBar m_progressBar;
        private System.Windows.Forms.Label m_lblPorts;
        private System.Windows.Forms.TextBox m_txtFile;
        private System.Windows.Forms.OpenFileDialog m_openFileDialog;
        private System.Windows.Forms.Label m_lblLog;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_btnProgram;
        private System.Windows.Forms.ToolStripButton m_btnEraseAll;
        private System.Windows.Forms.ToolStripButton m_btnVerify;
        private System.Windows.Forms.ToolStripButton m_btnAbort;
        private System.Windows.Forms.ToolStripMenuItem actionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton m_btnOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem m_menuSave;
        private System.Windows.Forms.SaveFileDialog m_saveFileDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_menuClear;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripMenuItem m_menuReference;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.Panel m_pnlPorts;
        private System.Windows.Forms.Button m_btnFilters;
        private System.Windows.Forms.TextBox m_txtboxScrtKey5;
        private System.Windows.Forms.TextBox m_txtboxScrtKey4;
        private System.Windows.Forms.TextBox m_txtboxScrtKey3;
        private System.Windows.Forms.TextBox m_txtboxScrtKey2;
        private System.Windows.Forms.TextBox m_txtboxScrtKey1;
        private System.Windows.Forms.TextBox m_txtboxScrtKey0;
        private System.Windows.Forms.CheckBox m_chkboxUseScrtKey;
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.Label lblScrtKeyHex;
        private System.Windows.Forms.Label m_lblActiveApp;
        private System.Windows.Forms.ComboBox m_cboxActiveApp;
    }
}
