/*
 * Hosts a window where the user picks a .cyacd file and a transport channel, configures that
 * channel's protocol options, and runs program, verify or erase operations on the target. The
 * transport manager's hardware events fill a one-column table whose rows carry the channels in
 * their Tag. Selecting a row acquires that channel, lists its protocols, and builds
 * m_transportHandler together with its options control. Each action is checked by ValidateSettings
 * and passed to m_controller along with the progress and finish callbacks, which marshal back to
 * the UI thread through m_threadMgr. The chosen file, the device name and the options are saved
 * when the window closes.
 */
namespace NorleNo.PSoC.PSoC3.CyBootLoaderHost
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using NorleNo.Common.Transport;
    using NorleNo.Common.Base;
    using NorleNo.Common.Base.Controls;
    using NorleNo.Common.Transport.Settings;
    using NorleNo.Common.Transport.DataTransfer;
    using NorleNo.Common.Tools.BootLoaderHost;
    using NorleNo.Common.Tools.CyBootLoaderHost;
    using NorleNo.Framework;
    using CyBootLoaderUtils = NorleNo.Common.Tools.CyBootLoaderHost.CyBootLoaderUtils;
    using Resources = NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources;

    /// <summary>
    /// The Boot Loader Host form.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
    public class CyBootLoaderHost : Form
    {
        #region Private Constants
        /// <summary>
        /// Extensions are lowercased before this comparison, so a file named "APP.CYACD" passes as
        /// well.
        /// </summary>
        private const string ACD_FILE_EXT = ".cyacd";

        /// <summary>
        /// These strings are both the labels in the protocol combo box and the keys
        /// UpdateDeviceConfiguration matches against the selected item, so one constant drives
        /// both.
        /// </summary>
        private const string PROTOCOL_I2C = "I2C";
        private const string PROTOCOL_SPI = "SPI";
        private const string PROTOCOL_USB = "USB";

        #endregion Private Constants

        #region Properties
        /// <summary>
        /// Gets the BootLoaderHostSettings.
        /// </summary>
        /// <value>The BootLoaderHostSettings.</value> 
        private CyBootLoaderHostSettings BootLoaderHostSettings
        {
            get
            {
                // The settings are fetched again through CyApp on every read, not kept in a field.
                return CyApp.AquireSettings<CyBootLoaderHostSettings>();
            }
        }
        #endregion Properties

        #region Private Fields
        
        private IContainer components = null;
        private RichTextBox m_txtLog;
        private Label m_lblFile;
        private Button m_btnBrowse;
        private GroupBox m_grpIfaceOptions;
        private MenuStrip m_menuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem m_menuOpen;
        private ToolStripMenuItem m_menuEraseAll;
        private ToolStripMenuItem m_menuVerify;
        private ToolStripMenuItem m_menuProgram;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem m_menuAbort;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem m_menuExit;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem m_menuTopics;
        private ToolStripMenuItem m_menuAbout;
        private StatusStrip m_statusStrip;
        private ToolStripStatusLabel m_lblStatus;
        private ToolStripProgressBar m_progressBar;
        private CyTableView<CyTableViewRowSelector> m_tableView;
        private Label m_lblPorts;
        private TextBox m_txtFile;
        private OpenFileDialog m_openFileDialog;
        private Label m_lblLog;
        private Label m_lblDeviceStatus;
        private string m_helpFile;
        /// <summary>
        /// Source of the channel managers read by ChannelsChanged and of the HardwareChanged event.
        /// </summary>
        private CyTransportMgr m_hwMgr;
        private CyThreadSynchronizer m_threadMgr;
        /// <summary>
        /// Null when no channel is acquired or no protocol was matched; ValidateSettings then
        /// reports that no port is selected.
        /// </summary>
        private ICyTransportHandler m_transportHandler;
        private ToolStrip m_toolStrip;
        private ToolStripButton m_btnProgram;
        private ToolStripButton m_btnEraseAll;
        private ToolStripButton m_btnVerify;
        private ToolStripButton m_btnAbort;
        private ToolStripMenuItem actionsToolStripMenuItem;
        private GroupBox m_grpPortStatus;
        /// <summary>
        /// Kept as doubles so that fractional steps add up. For example, a 201-line file gives
        /// maxRow 200 and a step of 0.5, so three progress updates reach 1.5 and the bar shows 1.
        /// </summary>
        private double m_progressBarStepSize;
        private double m_progressBarProgress;
        private ToolStripButton m_btnOpen;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem m_menuSave;
        private SaveFileDialog m_saveFileDialog;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem m_menuClear;
        private Panel panel1;
        /// <summary>
        /// A new stopwatch starts with each operation, and ActionFinished stops it to log the
        /// elapsed milliseconds.
        /// </summary>
        private Stopwatch m_watch;
        private ToolStripMenuItem m_menuReference;
        private ToolStripSeparator toolStripMenuItem4;
        private Panel m_pnlPorts;
        private Button m_btnFilters;
        private Label m_lblNoConfig;
        private ComboBox m_cboProtocol;
        private CyBootloaderHostController m_controller;

        #endregion Private Fields

        #region Methods

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Managed resources should be disposed of if true, and unmanaged resources should be disposed of if false.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components")]
        protected override void Dispose(bool disposing)
        {
            // Detaches the handlers wired in InitializeComponent, CreateTableView and the
            // constructor.
            if (disposing)
            {
                m_btnBrowse.Click -= new EventHandler(m_btnBrowse_Click);
                m_tableView.Selection.SelectionChanged -= new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(this.Selection_SelectionChanged);
                m_menuOpen.Click -= new EventHandler(this.m_btnBrowse_Click);
                m_menuEraseAll.Click -= new EventHandler(this.m_btnEraseAll_Click);
                m_menuVerify.Click -= new EventHandler(this.m_btnVerify_Click);
                m_menuProgram.Click -= new EventHandler(this.m_btnProgram_Click);
                m_menuAbort.Click -= new EventHandler(this.m_btnAbort_Click);
                m_menuExit.Click -= new EventHandler(exitToolStripMenuItem_Click);
                m_btnEraseAll.Click -= new EventHandler(this.m_btnEraseAll_Click);
                m_btnVerify.Click -= new EventHandler(this.m_btnVerify_Click);
                m_btnProgram.Click -= new EventHandler(this.m_btnProgram_Click);
                m_btnAbort.Click -= new EventHandler(this.m_btnAbort_Click);
                m_txtFile.TextChanged -= new EventHandler(this.m_txtFile_TextChanged);
                m_hwMgr.HardwareChanged -= new EventHandler(this.m_hwMgr_HardwareChanged);
                m_tableView.Selection.SelectionChanged -= new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(this.Selection_SelectionChanged);
                m_cboProtocol.SelectedIndexChanged -= new EventHandler(m_cboProtocol_SelectedIndexChanged);

                // The options control has its own change event, which is hooked only while it is
                // hosted, so it is detached only when a handler with options exists.
                if (m_transportHandler != null && m_transportHandler.Options != null)
                {
                    m_transportHandler.Options.OnOptionsChanged -= new EventHandler(HandleTransportOptionsChanged);
                }

                // References are dropped here; the controller, handler and managers are not
                // disposed by this form.
                m_controller = null;
                m_transportHandler = null;
                m_hwMgr = null;
                m_threadMgr = null;
                
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CyBootLoaderHost));
            this.m_txtLog = new RichTextBox();
            this.m_lblFile = new Label();
            this.m_btnBrowse = new Button();
            this.m_grpIfaceOptions = new GroupBox();
            this.m_lblNoConfig = new System.Windows.Forms.Label();
            this.m_menuStrip = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.m_menuOpen = new ToolStripMenuItem();
            this.m_menuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuClear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.m_menuExit = new ToolStripMenuItem();
            this.actionsToolStripMenuItem = new ToolStripMenuItem();
            this.m_menuProgram = new ToolStripMenuItem();
            this.m_menuVerify = new ToolStripMenuItem();
            this.m_menuEraseAll = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.m_menuAbort = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.m_menuTopics = new ToolStripMenuItem();
            this.m_menuReference = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuAbout = new ToolStripMenuItem();
            this.m_statusStrip = new StatusStrip();
            this.m_lblStatus = new ToolStripStatusLabel();
            this.m_progressBar = new ToolStripProgressBar();
            this.m_lblPorts = new Label();
            this.m_txtFile = new TextBox();
            this.m_openFileDialog = new OpenFileDialog();
            this.m_lblLog = new Label();
            this.m_grpPortStatus = new GroupBox();
            this.m_lblDeviceStatus = new Label();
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
            this.m_cboProtocol = new System.Windows.Forms.ComboBox();
            this.m_btnFilters = new System.Windows.Forms.Button();
            this.m_pnlPorts = new System.Windows.Forms.Panel();
            this.m_grpIfaceOptions.SuspendLayout();
            this.m_menuStrip.SuspendLayout();
            this.m_statusStrip.SuspendLayout();
            this.m_grpPortStatus.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // m_btnBrowse
            // 
            resources.ApplyResources(this.m_btnBrowse, "m_btnBrowse");
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new EventHandler(this.m_btnBrowse_Click);
            // 
            // m_grpIfaceOptions
            // 
            this.m_grpIfaceOptions.BackColor = Color.Transparent;
            this.m_grpIfaceOptions.Controls.Add(this.m_lblNoConfig);
            resources.ApplyResources(this.m_grpIfaceOptions, "m_grpIfaceOptions");
            this.m_grpIfaceOptions.Name = "m_grpIfaceOptions";
            this.m_grpIfaceOptions.TabStop = false;
            // 
            // m_lblNoConfig
            // 
            resources.ApplyResources(this.m_lblNoConfig, "m_lblNoConfig");
            this.m_lblNoConfig.Name = "m_lblNoConfig";
            // 
            // m_menuStrip
            // 
            this.m_menuStrip.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.actionsToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.m_menuStrip, "m_menuStrip");
            this.m_menuStrip.Name = "m_menuStrip";
            this.m_menuStrip.RenderMode = ToolStripRenderMode.System;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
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
            this.m_menuOpen.Click += new EventHandler(this.m_btnBrowse_Click);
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
            this.m_menuExit.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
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
            this.m_menuProgram.Click += new EventHandler(this.m_btnProgram_Click);
            // 
            // m_menuVerify
            // 
            this.m_menuVerify.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.verify;
            this.m_menuVerify.Name = "m_menuVerify";
            resources.ApplyResources(this.m_menuVerify, "m_menuVerify");
            this.m_menuVerify.Click += new EventHandler(this.m_btnVerify_Click);
            // 
            // m_menuEraseAll
            // 
            this.m_menuEraseAll.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.erase;
            this.m_menuEraseAll.Name = "m_menuEraseAll";
            resources.ApplyResources(this.m_menuEraseAll, "m_menuEraseAll");
            this.m_menuEraseAll.Click += new EventHandler(this.m_btnEraseAll_Click);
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
            this.m_menuAbort.Click += new EventHandler(this.m_btnAbort_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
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
            this.m_menuTopics.Click += new EventHandler(this.m_menuTopics_Click);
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
            this.m_menuAbout.Click += new EventHandler(this.m_menuAbout_Click);
            // 
            // m_statusStrip
            // 
            this.m_statusStrip.Items.AddRange(new ToolStripItem[] {
            this.m_lblStatus,
            this.m_progressBar});
            resources.ApplyResources(this.m_statusStrip, "m_statusStrip");
            this.m_statusStrip.Name = "m_statusStrip";
            // 
            // m_lblStatus
            // 
            this.m_lblStatus.Name = "m_lblStatus";
            resources.ApplyResources(this.m_lblStatus, "m_lblStatus");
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
            this.m_txtFile.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.m_txtFile.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.m_txtFile.Name = "m_txtFile";
            this.m_txtFile.TextChanged += new EventHandler(this.m_txtFile_TextChanged);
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
            // m_grpPortStatus
            // 
            resources.ApplyResources(this.m_grpPortStatus, "m_grpPortStatus");
            this.m_grpPortStatus.BackColor = Color.Transparent;
            this.m_grpPortStatus.Controls.Add(this.m_lblDeviceStatus);
            this.m_grpPortStatus.Name = "m_grpPortStatus";
            this.m_grpPortStatus.TabStop = false;
            // 
            // m_lblDeviceStatus
            // 
            resources.ApplyResources(this.m_lblDeviceStatus, "m_lblDeviceStatus");
            this.m_lblDeviceStatus.Name = "m_lblDeviceStatus";
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.m_toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.m_toolStrip.Items.AddRange(new ToolStripItem[] {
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
            this.m_btnOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.m_btnOpen.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.fileopen;
            resources.ApplyResources(this.m_btnOpen, "m_btnOpen");
            this.m_btnOpen.Name = "m_btnOpen";
            this.m_btnOpen.Click += new EventHandler(this.m_btnBrowse_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_btnProgram
            // 
            this.m_btnProgram.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.m_btnProgram.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.program;
            resources.ApplyResources(this.m_btnProgram, "m_btnProgram");
            this.m_btnProgram.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.m_btnProgram.Name = "m_btnProgram";
            this.m_btnProgram.Click += new EventHandler(this.m_btnProgram_Click);
            // 
            // m_btnVerify
            // 
            this.m_btnVerify.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.m_btnVerify.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.verify;
            resources.ApplyResources(this.m_btnVerify, "m_btnVerify");
            this.m_btnVerify.Name = "m_btnVerify";
            this.m_btnVerify.Click += new EventHandler(this.m_btnVerify_Click);
            // 
            // m_btnEraseAll
            // 
            this.m_btnEraseAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.m_btnEraseAll.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.erase;
            resources.ApplyResources(this.m_btnEraseAll, "m_btnEraseAll");
            this.m_btnEraseAll.Name = "m_btnEraseAll";
            this.m_btnEraseAll.Click += new EventHandler(this.m_btnEraseAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_btnAbort
            // 
            this.m_btnAbort.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.m_btnAbort.Image = global::NorleNo.Common.Tools.CyBootLoaderHost.Properties.Resources.abort;
            resources.ApplyResources(this.m_btnAbort, "m_btnAbort");
            this.m_btnAbort.Name = "m_btnAbort";
            this.m_btnAbort.Click += new EventHandler(this.m_btnAbort_Click);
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
            this.panel1.Controls.Add(this.m_cboProtocol);
            this.panel1.Controls.Add(this.m_btnFilters);
            this.panel1.Controls.Add(this.m_pnlPorts);
            this.panel1.Controls.Add(this.m_grpPortStatus);
            this.panel1.Controls.Add(this.m_lblFile);
            this.panel1.Controls.Add(this.m_grpIfaceOptions);
            this.panel1.Controls.Add(this.m_txtFile);
            this.panel1.Controls.Add(this.m_txtLog);
            this.panel1.Controls.Add(this.m_btnBrowse);
            this.panel1.Controls.Add(this.m_lblPorts);
            this.panel1.Controls.Add(this.m_lblLog);
            this.panel1.Name = "panel1";
            // 
            // m_cboProtocol
            // 
            this.m_cboProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboProtocol.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboProtocol, "m_cboProtocol");
            this.m_cboProtocol.Name = "m_cboProtocol";
            this.m_cboProtocol.SelectedIndexChanged += new System.EventHandler(this.m_cboProtocol_SelectedIndexChanged);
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
            this.m_pnlPorts.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_pnlPorts, "m_pnlPorts");
            this.m_pnlPorts.Name = "m_pnlPorts";
            // 
            // CyBootLoaderHost
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_statusStrip);
            this.Controls.Add(this.m_menuStrip);
            this.MainMenuStrip = this.m_menuStrip;
            this.Name = "CyBootLoaderHost";
            this.FormClosing += new FormClosingEventHandler(this.CyBootLoaderHost_FormClosing);
            this.m_grpIfaceOptions.ResumeLayout(false);
            this.m_menuStrip.ResumeLayout(false);
            this.m_menuStrip.PerformLayout();
            this.m_statusStrip.ResumeLayout(false);
            this.m_statusStrip.PerformLayout();
            this.m_grpPortStatus.ResumeLayout(false);
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion InitializeComponent        

        #region CyBootLoaderHost
        /// <summary>
        /// Initializes a new instance of the CyBootLoaderHost class.
        /// </summary>
        public CyBootLoaderHost()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // Forces the form's handle and child controls to be created now, before the
            // constructor builds the synchronizer and subscribes to hardware events.
            this.CreateControl();

            AddHelp();
            CreateTableView();

            m_threadMgr = new CyThreadSynchronizer(this);

            m_hwMgr = CyTransportPlugin.GetAppPlugin().TransportManager;
            m_transportHandler = null;

            m_controller = new CyBootloaderHostController();
            // Only the debug-channel image from the strip is added to the table, which makes it
            // index 0, the index AddRow gives every row.
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.Images.AddStrip(CyTransportImage.DebugTarget.ImageList);
            m_tableView.Images.AddImage(images.Images[CyTransportImage.DebugChannel.Index]);

            m_hwMgr.HardwareChanged += new EventHandler(m_hwMgr_HardwareChanged);

            // Fills the table for the first time. If exactly one channel exists, it gets selected,
            // and Selection_SelectionChanged acquires it.
            ChannelsChanged();

            // Setting Text raises TextChanged, which re-runs the enablement check for the restored
            // path.
            m_txtFile.Text = BootLoaderHostSettings.SelectedFile;
            m_openFileDialog.FileName = m_txtFile.Text;

            // Restores the saved device by comparing names in the first cell. The loop does not
            // break, so if several rows share the name, the last one wins.
            foreach (CyTableViewRow row in m_tableView.Rows)
            {
                if (row.Cells[0].Value.ToString() == BootLoaderHostSettings.SelectedDevice)
                {
                    m_tableView.Selection.SelectedItem = row;
                    m_tableView.CurrentCell = row.Cells[0];
                }
            }

            UpdateCommandEnablement();
            // Unlocks the inputs; the action buttons follow the validation done just before.
            EnableOptions(true);
        }
        #endregion CyBootLoaderHost

        #region Events Handling

        /// <summary>
        /// This can be raised off the UI thread; ChannelsChanged re-posts itself when needed.
        /// </summary>
        private void m_hwMgr_HardwareChanged(object sender, EventArgs e)
        {
            ChannelsChanged();
        }

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            // A cancelled dialog leaves the path unchanged; an accepted one updates the text box,
            // which re-validates through TextChanged.
            DialogResult dlgRes = m_openFileDialog.ShowDialog();
            if (dlgRes == DialogResult.OK)
            {
                 m_txtFile.Text = m_openFileDialog.FileName;
            }
        }

        private void m_btnEraseAll_Click(object sender, EventArgs e)
        {
            // A failed check is logged and nothing is started.
            if(VerifyCanRun())
            {
                ExecuteOperation(CyBootloadAction.ERASE, Resources.StatusErasing, Resources.EventErase);
            }
        }

        private void m_btnVerify_Click(object sender, EventArgs e)
        {
            if(VerifyCanRun())
            {
                ExecuteOperation(CyBootloadAction.VERIFY, Resources.StatusVerifying, Resources.EventVerify);
            }
        }

        private void m_btnProgram_Click(object sender, EventArgs e)
        {
            if(VerifyCanRun())
            {
                ExecuteOperation(CyBootloadAction.PROGRAM, Resources.StatusProgramming, Resources.EventProgram);
            }
        }

        /// <summary>
        /// The status text stays at aborting until ActionFinished next sets it back to ready.
        /// </summary>
        private void m_btnAbort_Click(object sender, EventArgs e)
        {
            m_lblStatus.Text = Resources.StatusAborting;
            CyBootLoaderUtils.CyBtldr_Abort();
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            // This must run while m_transportHandler still refers to the old handler. Otherwise the
            // old options control would stay in the group box, keep its change handler and lose
            // its unsaved settings.
            RemoveCurrentSettings();

            // Releases the channel that was acquired when its row was selected, so only the
            // current row holds a channel.
            if (e.PreviousSelectedItem != null)
            {
                ICyTransportChannel channel = (ICyTransportChannel)e.PreviousSelectedItem.Tag;
                channel.UnacquireChannel();
            }

            // Both are hidden here. UpdateAvailableProtocols shows the combo again, and
            // UpdateDeviceConfiguration shows the label only for a handler that has no options.
            m_cboProtocol.Visible = false;
            m_lblNoConfig.Visible = false;

            if (m_tableView.Selection.SelectedItem != null)
            {
                ICyTransportChannel channel = (ICyTransportChannel)m_tableView.Selection.SelectedItem.Tag;
                // If acquisition fails, the error message is logged and the handler is cleared, so
                // the actions stay disabled.
                CyErr err = channel.AcquireChannel();

                if (err.IsOk)
                {
                    m_lblDeviceStatus.Text = channel.GetStatusReport(true);
                    UpdateAvailableProtocols(channel);

                    // With no protocol selected, an empty string is passed on, and
                    // UpdateDeviceConfiguration then clears m_transportHandler.
                    string selectedProtocol =
                        m_cboProtocol.SelectedItem != null
                        ? m_cboProtocol.SelectedItem.ToString()
                        : string.Empty;
                    UpdateDeviceConfiguration(channel, selectedProtocol);

                    LogEvent(string.Format(Resources.EventDeviceSelected, channel.Name));
                }
                else
                {
                    m_lblDeviceStatus.Text = string.Empty;
                    m_transportHandler = null;
                    LogEvent(err.Message);
                }
            }
            else
            {
                // Deselecting clears the status text. The old handler was saved and unhooked by
                // RemoveCurrentSettings above.
                m_lblDeviceStatus.Text = string.Empty;
            }

            // Re-evaluates the buttons against the newly chosen channel and handler.
            UpdateCommandEnablement();
        }

        /// <summary>
        /// UpdateAvailableProtocols detaches this handler while it refills the list, so only a
        /// user's change of protocol reaches here.
        /// </summary>
        private void m_cboProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves and removes the old options control before a handler for the new protocol
            // replaces it.
            RemoveCurrentSettings();

            if (m_tableView.Selection != null)
            {
                ICyTransportChannel channel = (ICyTransportChannel)m_tableView.Selection.SelectedItem.Tag;
                UpdateDeviceConfiguration(channel, m_cboProtocol.SelectedItem.ToString());
            }
        }        
               
        /// <summary>
        /// Each edit re-runs ValidateSettings, including its File.Exists check, so the buttons
        /// follow the typed path.
        /// </summary>
        private void m_txtFile_TextChanged(object sender, EventArgs e)
        {
            UpdateCommandEnablement();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void m_menuSave_Click(object sender, EventArgs e)
        {
            DialogResult result = m_saveFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // StreamWriter on a path overwrites any existing file, and the using block closes
                // it even if a write throws.
                using (TextWriter writer = new StreamWriter(m_saveFileDialog.FileName))
                {
                    foreach (string line in m_txtLog.Lines)
                    {
                        writer.WriteLine(line);
                    }
                }
            }
        }

        private void m_menuClear_Click(object sender, EventArgs e)
        {
            m_txtLog.Clear();
        }

        /// <summary>
        /// m_helpFile is set by AddHelp in the constructor.
        /// </summary>
        private void m_menuTopics_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, m_helpFile);
        }

        private void m_menuAbout_Click(object sender, EventArgs e)
        {
            CyAboutBox about = new CyAboutBox(CyBootLoaderHostApp.GetCurrentApp().Plugins);
            about.ShowDialog();
        }

        private void m_menuReference_Click(object sender, EventArgs e)
        {
            CyApp currentApp = CyApp.GetCurrentApp();
            // The guide is looked up relative to the application's install location.
            string referencePath = Path.Combine(currentApp.InstallLocation, "documentation\\system_reference_guide.pdf");

            try
            {
                // If this is done by a process, then it stays open while the main processes exits
                Process.Start(referencePath);
            }
            catch (Exception)
            {
                // If the above fails, try using the plugin
                CyWinShell.OpenAs(referencePath);
            }
        }


        private void m_btnFilters_Click(object sender, EventArgs e)
        {
            // The dialog edits the shared settings object; it is disposed right after its result
            // is read.
            CyPortFilter form = new CyPortFilter(BootLoaderHostSettings);
            DialogResult result = form.ShowDialog();
            form.Dispose();

            if (result == DialogResult.OK)
            {
                // Re-applies the filters to every row, including the hidden ones, since a filter
                // may now show them.
                foreach (CyTableViewRow row in m_tableView.Rows)
                {
                    UpdateRowVisibility(row);
                }

                // If the selected row became hidden, the current cell is moved: to the first cell
                // when the table holds exactly one row, and otherwise cleared.
                if (m_tableView.Selection.SelectedItem != null && m_tableView.Selection.SelectedItem.Visible == false)
                {
                    m_tableView.CurrentCell = (m_tableView.Rows.Count == 1) ? m_tableView[0, 0] : null;
                    m_tableView.Focus();
                    UpdateCommandEnablement();
                }

            }
        }
        #endregion Events Handling

        #region Form Events Handling
        /// <summary>
        /// Form closing handler. Saves channel settings
        /// </summary>
        private void CyBootLoaderHost_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the file path and the selected row's name, which the constructor matches on
            // the next start, then the current options.
            BootLoaderHostSettings.SelectedFile = m_txtFile.Text;

            if (m_tableView.Selection.SelectedItem != null)
            {
                BootLoaderHostSettings.SelectedDevice = m_tableView.Selection.SelectedItem.Cells[0].Value.ToString();
            }

            if (m_transportHandler != null && m_transportHandler.Options != null)
            {
                m_transportHandler.Options.SaveSettings();
            }
        }
        #endregion Form Events Handling

        #region Event handler methods

        /// <summary>
        /// Raised by the hosted options control, so that its validity is reflected in the buttons.
        /// </summary>
        private void HandleTransportOptionsChanged(object sender, EventArgs e)
        {
            UpdateCommandEnablement();
        }

        #endregion Event handler methods
        #region Form Initialization

        /// <summary>
        ///  Add help to this Dialog
        /// </summary>
        private void AddHelp()
        {
            CyApp currentApp = CyApp.GetCurrentApp();
            // The same path serves the F1 help provider below and the Help Topics menu.
            m_helpFile = Path.Combine(currentApp.InstallLocation, "documentation\\help\\bootloader_host.chm");

            HelpProvider hp = new HelpProvider();
            hp.HelpNamespace = m_helpFile;
            hp.SetShowHelp(this, true);
            hp.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        private void CreateTableView()
        {
            // The table is built in code rather than in the designer and fills the ports panel.
            m_tableView = new CyTableView<CyTableViewRowSelector>();
            m_tableView.Parent = m_pnlPorts;
            m_tableView.Dock = DockStyle.Fill;
            m_tableView.RowHeadersVisible = false;
            m_tableView.ColumnHeadersVisible = false;
            m_tableView.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            m_tableView.BackColor = System.Drawing.SystemColors.ControlLightLight;

            // Allows the table to have no current cell, which is how no channel being selected is
            // represented.
            m_tableView.CurrentCellRequired = false;

            // Holds the single read-only column with the channel name; the constructor and
            // FormClosing read that name from Cells[0].
            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.FILL;
            column.Readonly = true;
            m_tableView.Columns.Add(column);

            m_tableView.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
        }

        #endregion Form Initialization

        #region Table View

        /// <summary>
        /// The row's Tag holds the channel, and Selection_SelectionChanged, UpdateRowVisibility and
        /// ChannelsChanged all cast or compare it.
        /// </summary>
        private CyTableViewRow AddRow(ICyTransportChannel channel, bool select)
        {
            CyTableViewRow row = new CyTableViewRow();

            row.Cells.Add(new CyTableViewTextCell(false, channel.Name));
            row.Tag = channel;

            row.ImageIndex = 0;

            m_tableView.Rows.Add(row);
            // Filters apply as soon as the row is added, so a channel whose bus is filtered out
            // shows up hidden.
            UpdateRowVisibility(row);

            // Selecting raises SelectionChanged, which acquires the channel; ChannelsChanged
            // always passes false.
            if (select)
            {
                m_tableView.Selection.SelectedItem = row;
            }

            return row;
        }

        #endregion Table View

        #region Validation

        /// <summary>
        /// Returns the first failure in order: the file, then the handler, then the handler's
        /// options; a handler without options passes.
        /// </summary>
        private CyErr ValidateSettings()
        {
            CyErr err = CyErr.Ok;

            // Because of short-circuiting, GetExtension runs only on a path that exists. A missing
            // or empty path fails before that.
            if (!File.Exists(m_txtFile.Text) || Path.GetExtension(m_txtFile.Text).ToLower() != ACD_FILE_EXT)
            {
                string file;

                try
                {
                    // GetFileName can throw ArgumentException for characters that are illegal in
                    // paths; the raw text is used for the message instead.
                    file = Path.GetFileName(m_txtFile.Text);
                }
                catch (ArgumentException)
                {
                    // Filter out error characters from file
                    file = m_txtFile.Text;
                }
                err = new CyErr(string.Format(Resources.ErrorFile, file));
            }
            else if (m_transportHandler == null)
            {
                err = new CyErr("No port data is selected");
            }
            else if (m_transportHandler.Options != null && !m_transportHandler.Options.ValidSettings)
            {
                err = new CyErr(Resources.ErrorPortSettings);
            }

            return err;
        }

        /// <summary>
        /// Logs the reason for a failure so the user sees why a clicked action did nothing.
        /// </summary>
        private bool VerifyCanRun()
        {
            CyErr err = ValidateSettings();

            if (err.IsNotOk)
            {
                LogEvent(err.Message);
            }

            return err.IsOk;
        }

        [SuppressMessage("Microsoft.Performance", "CA1808:AvoidCallsThatBoxValueTypes")]
        private void UpdateCommandEnablement()
        {
            CyErr err = ValidateSettings();
            EnableActions(err.IsOk, false);
        }

        /// <summary>
        /// ActionFinished passes true without re-validating, so there the extension test alone
        /// decides whether verify is enabled.
        /// </summary>
        private void EnableActions(bool actions, bool abort)
        {
            bool isCyacdFile;
            try
            {
                // Illegal path characters can make GetExtension throw; that counts as not a .cyacd
                // file.
                isCyacdFile = Path.GetExtension(m_txtFile.Text).ToLower() == ACD_FILE_EXT;
            }
            catch (ArgumentException)
            {
                isCyacdFile = false;
            }
            m_btnProgram.Enabled = actions;
            m_btnEraseAll.Enabled = actions;
            m_btnVerify.Enabled = actions && isCyacdFile;
            m_btnAbort.Enabled = abort;

            m_menuProgram.Enabled = actions;
            m_menuEraseAll.Enabled = actions;
            m_menuVerify.Enabled = actions && isCyacdFile;
            m_menuAbort.Enabled = abort;
        }

        /// <summary>
        /// Locks or unlocks every input that could change the file, the channel or the options.
        /// </summary>
        private void EnableOptions(bool enable)
        {
            m_tableView.Enabled = enable;
            m_btnFilters.Enabled = enable;
            if (m_transportHandler != null && m_transportHandler.Options != null)
            {
                m_transportHandler.Options.Enabled = enable;
            }
            m_txtFile.Enabled = enable;
            m_btnBrowse.Enabled = enable;
            m_menuOpen.Enabled = enable;
            m_btnOpen.Enabled = enable;
            // Repaints at once, so the new state shows before ExecuteOperation goes on to read the
            // file on the UI thread.
            Refresh();
        }

        #endregion Validation

        #region Protocol/Bus Interface technique

        private void UpdateAvailableProtocols(ICyTransportChannel channel)
        {
            // Detached so that Clear and the SelectedIndex assignment do not fire the handler; the
            // caller builds the handler itself afterwards.
            m_cboProtocol.SelectedIndexChanged -= new EventHandler(m_cboProtocol_SelectedIndexChanged);
            m_cboProtocol.Items.Clear();
            // Transfer types other than the three known interfaces are skipped and add no item.
            IEnumerable<Type> protocols = channel.SupportedTransferTypes;
            foreach (Type protocol in protocols)
            {
                if (typeof(ICyI2cChannel) == protocol)
                {
                    m_cboProtocol.Items.Add(PROTOCOL_I2C);
                }
                else if (typeof(ICySpiChannel) == protocol)
                {
                    m_cboProtocol.Items.Add(PROTOCOL_SPI);
                }
                else if (typeof(ICyUsbChannel) == protocol)
                {
                    m_cboProtocol.Items.Add(PROTOCOL_USB);
                } 
            }

            // The combo is enabled only when there is a choice. A channel with I2C and SPI gives
            // two items and an enabled combo; a USB-only one is shown but disabled.
            m_cboProtocol.Enabled = m_cboProtocol.Items.Count > 1;
            m_cboProtocol.Visible = true;
            // With no recognised protocol nothing is selected.
            if (m_cboProtocol.Items.Count > 0)
            {
                m_cboProtocol.SelectedIndex = 0;
            }
            m_cboProtocol.SelectedIndexChanged += new EventHandler(m_cboProtocol_SelectedIndexChanged);
        }

        /// <summary>
        /// Does nothing without a handler or options. It leaves m_transportHandler set, so callers
        /// must replace or clear it.
        /// </summary>
        private void RemoveCurrentSettings()
        {
            if (m_transportHandler != null && m_transportHandler.Options != null)
            {
                // Remove reference to options control when changing wrappers 
                m_transportHandler.Options.OnOptionsChanged -= new EventHandler(HandleTransportOptionsChanged);
                // Save old Settings
                m_transportHandler.Options.SaveSettings();
                // Only the control is removed from the group box; the handler still owns it.
                m_grpIfaceOptions.Controls.Remove(m_transportHandler.Options);
            }
        }

        private void UpdateDeviceConfiguration(ICyTransportChannel channel, string protocol)
        {
            // The settings object is given to the channel to build its handler.
            CyBootLoaderHostSettings settings = CyApp.AquireSettings<CyBootLoaderHostSettings>();
            if (protocol == PROTOCOL_I2C)
            {
                // The I2C handler is wrapped in CyI2cTransportWrapper, while the SPI and USB
                // handlers are stored directly.
                CyI2cTransportHandler handler = (channel as ICyI2cChannel).GetTransportHandler(settings);
                m_transportHandler = new CyI2cTransportWrapper(handler);
            }
            else if (protocol == PROTOCOL_SPI)
            {
                m_transportHandler = (channel as ICySpiChannel).GetTransportHandler(settings);
            }
            else if (protocol == PROTOCOL_USB)
            {
                m_transportHandler = (channel as ICyUsbChannel).GetTransportHandler(settings);
            }
            else
            {
                // Any other string, including the empty one sent when no protocol is listed,
                // leaves no handler.
                m_transportHandler = null;
            }

            if (m_transportHandler != null && m_transportHandler.Options != null)
            {
                // The options control fills the group box, and its change event keeps the buttons
                // in step with its validity.
                m_transportHandler.Options.Dock = DockStyle.Fill;
                m_grpIfaceOptions.Controls.Add(m_transportHandler.Options);
                m_transportHandler.Options.OnOptionsChanged += new EventHandler(HandleTransportOptionsChanged);
            }
            else if (m_transportHandler != null && m_transportHandler.Options == null)
            {
                m_lblNoConfig.Visible = true;
            }
        }

        #endregion Protocol/Bus Interface technique

        #region Filtering Rows

        /// <summary>
        /// Updates the visibility of a row based on filter
        /// </summary>
        /// <param name="row"></param>
        private void UpdateRowVisibility(CyTableViewRow row)
        {
            // A row is visible if any of the channel's interfaces is allowed by the filters. The
            // checks run in the order I2C, SPI, USB, and once the row is visible the later checks
            // are skipped.
            ICyTransportChannel channel = (ICyTransportChannel)row.Tag;
            bool visible = false;

            if (!visible && channel is ICyI2cChannel)
            {
                visible = BootLoaderHostSettings.FilterShowI2c;
            }
            if (!visible && channel is ICySpiChannel)
            {
                visible = BootLoaderHostSettings.FilterShowSpi;
            }
            if (!visible && channel is ICyUsbChannel)
            {
                visible = BootLoaderHostSettings.FilterShowUsb;
                // When a PID or VID filter is set, every target must match it, because the result
                // is ANDed across targets. With two targets and a PID matching only one, the row
                // is hidden; with no targets the row stays visible.
                if (visible)
                {
                    UInt32 value;
                    foreach(ICyTransportTarget target in channel.Targets)
                    {
                        ICyUsbTarget device = (ICyUsbTarget)target;
                        if (!string.IsNullOrEmpty(BootLoaderHostSettings.FilterUsbPid))
                        {
                            // The parse result is not checked; value is whatever
                            // ParseUnsignedInteger leaves in it.
                            CyBasic.ParseUnsignedInteger(BootLoaderHostSettings.FilterUsbPid, out value);
                            visible &= (value == device.ProductID); 
                        }
                        if (!string.IsNullOrEmpty(BootLoaderHostSettings.FilterUsbVid))
                        {
                            CyBasic.ParseUnsignedInteger(BootLoaderHostSettings.FilterUsbVid, out value);
                            visible &= (value == device.VendorID); 
                        }
                    }
                }
            }

            row.Visible = visible;
        }

        #endregion Filtering Rows

        #region Log
        private void LogEvent(string message)
        {
            // Uses a 12-hour time with an AM/PM marker, for example "03:07:09 PM - " followed by
            // the message.
            string time = DateTime.Now.ToString("hh:mm:ss tt - ");
            m_txtLog.AppendText(time + message + Environment.NewLine);
            // Moves the caret to the end so that the newest line scrolls into view.
            m_txtLog.SelectionStart = m_txtLog.Text.Length;
            m_txtLog.ScrollToCaret();
        }
        #endregion Log

        #region Boot loading
        private void ExecuteOperation(CyBootloadAction action, string status, string actionName)
        {
            // Times the whole operation; ActionFinished reads the result.
            m_watch = Stopwatch.StartNew();

            LogEvent(string.Format(Resources.EventStarted, actionName));
            m_lblStatus.Text = status;

            // Disables the actions and enables only abort until ActionFinished runs.
            EnableActions(false, true);
            EnableOptions(false);

            // The file is read here only to count its lines for the progress step. Loading it for
            // the operation is left to the controller through the path.
            string[] lines = File.ReadAllLines(m_txtFile.Text);
            int maxRow = lines.Length - 1;

            // For example, 101 lines give maxRow 100, so each progress update adds 1.0. A one-line
            // file gives maxRow 0, and double division then yields positive infinity.
            m_progressBarStepSize = 100.0 / maxRow;
            m_progressBarProgress = 0.0;

            // Saves the options before the run, so settings in use are persisted even if the
            // window is closed during the operation.
            if (m_transportHandler.Options != null)
            {
                m_transportHandler.Options.SaveSettings();
            }

            // The controller is given both callbacks; either one may be called off the UI thread,
            // which is why both re-post themselves through m_threadMgr.
            m_controller.Execute(action, status, actionName, m_transportHandler, m_txtFile.Text,
                ProgressUpdate, ActionFinished);
        }

        /// <summary>
        /// Called when an action has completed (aka thread end)
        /// </summary>
        /// <param name="err">0 on success; non-zero otherwise</param>
        public void ActionFinished(int err, string actionName)
        {
            // When called from another thread, it queues itself on the UI thread with the same
            // arguments and returns; the queued call then passes this check.
            if (m_threadMgr.InvokeRequired)
            {
                m_threadMgr.AsyncInvoke(new ActionFinishedDelegate(ActionFinished), err, actionName);
                return;
            }

            EnableActions(true, false);
            EnableOptions(true);

            // The bar jumps to 100 on success and resets to 0 on any error code.
            m_progressBar.Value = (err == 0) ? 100 : 0;
            m_lblStatus.Text = Resources.StatusReady;

            // Log results
            string message = (err == 0) ?
                    string.Format(Resources.EventFinished, actionName) : CyBootLoaderUtils.GetErrorMessage(err);
            LogEvent(message);

            m_watch.Stop();
            // The elapsed-time line is appended without a timestamp, unlike LogEvent lines.
            message = string.Format(Resources.ActionTime, actionName, m_watch.ElapsedMilliseconds);
            m_txtLog.AppendText(message + Environment.NewLine);
            m_txtLog.SelectionStart = m_txtLog.Text.Length;
            m_txtLog.ScrollToCaret();
        }

        private void ProgressUpdate(byte arrayID, ushort rowNum)
        {
            // Uses the same re-posting pattern as ActionFinished, and the delegate type matches
            // the one CyBootLoaderUtils declares.
            if (m_threadMgr.InvokeRequired)
            {
                m_threadMgr.AsyncInvoke(new CyBootLoaderUtils.CyBtldr_ProgressUpdate(ProgressUpdate), arrayID, rowNum);
                return;
            }

            // The double accumulator keeps fractional steps, and the int cast truncates for
            // display.
            m_progressBarProgress += m_progressBarStepSize;
            m_progressBar.Value = (int)m_progressBarProgress;
        }

        /// <summary>
        /// Gives AsyncInvoke a delegate type matching ActionFinished for re-posting.
        /// </summary>
        public delegate void ActionFinishedDelegate(int err, string actionName);

        #endregion Boot loading

        #region Channel Management

        /// <summary>
        /// Called whenever hardware config changes
        /// </summary>
        private void ChannelsChanged()
        {
            // this method can be called from a non-
            // main UI thread if custom code instantiates 
            // a transport channel
            if (m_threadMgr.InvokeRequired)
            {
                ChannelsChangedDelegate act = new ChannelsChangedDelegate(ChannelsChanged);
                m_threadMgr.AsyncInvoke(act);
                return;
            }

            bool missing;
            // Starts with every existing row; rows still backed by a live channel are removed from
            // this list, and whatever remains is stale and gets deleted below.
            List<CyTableViewRow> rows = new List<CyTableViewRow>();

            foreach (CyTableViewRow row in m_tableView.Rows)
            {
                rows.Add(row);
            }

            foreach (ICyChannelMgr mgr in m_hwMgr.ChannelManagers)
            {
                foreach (ICyTransportChannel channel in mgr.Channels)
                {
                    // check if channel is already in table
                    missing = true;
                    foreach (CyTableViewRow row in m_tableView.Rows)
                    {
                        // Tag is object, so this compares references: only the same channel
                        // instance counts as already present.
                        if (channel == row.Tag)
                        {
                            missing = false;
                            rows.Remove(row);
                        }
                    }
                    if (missing)
                    {
                        // New rows are never selected here; the single-row rule below handles
                        // that.
                        AddRow(channel, false);
                    }
                }
            }

            foreach (CyTableViewRow row in rows)
            {
                // Removal happens after the scan because m_tableView.Rows is being enumerated
                // above.
                m_tableView.Rows.Remove(row);
            }

            // If there is only 1 port then select it 
            if (m_tableView.Rows.Count == 1)
            {
                // With only one port in the table, selecting it raises SelectionChanged, which
                // acquires the channel.
                m_tableView.Selection.SelectedItem = m_tableView.Rows[0];
            }
        }

        /// <summary>
        /// Used to re-post ChannelsChanged through m_threadMgr when it is raised off the UI thread.
        /// </summary>
        private delegate void ChannelsChangedDelegate();

        #endregion Channel Management

        #endregion Methods
    }
}
