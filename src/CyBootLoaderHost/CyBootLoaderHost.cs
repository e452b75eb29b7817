/*
 * Main window of a bootloader host. The user picks a port in a port table, a .cyacd file, an
 * optional six-byte security key and an active image, then runs program, verify or erase through
 * CyBootloaderHostController. Selecting a port replaces m_transportHandler and swaps that
 * handler's options control into m_grpIfaceOptions. Most input changes funnel into
 * UpdateCommandEnablement, which chains the file, key and option checks and enables the action
 * commands only when all of them pass. ExecuteOperation locks the inputs and gives the controller
 * three callbacks that marshal to the UI thread; ActionFinished unlocks the inputs again. Settings
 * are restored in the constructor and written back when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using NorleNo.CyAutomation;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;

using NorleNo.Common.Transport.Settings;
using NorleNo.Framework;
using NorleNo.Common.Tools.BootLoaderHost;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    public partial class CyBootLoaderHost : Form
    {
        #region Members

        private String m_helpFile = "";
        /// <summary>
        /// Fetched through CyApp.AquireSettings on every access rather than cached in a field.
        /// </summary>
        private static CyBootLoaderHostSettings BootLoaderHostSettings { get { return CyApp.AquireSettings<CyBootLoaderHostSettings>(); } }

        /// <summary>
        /// The six key byte boxes in order. Index 0 holds the most significant byte of the saved
        /// ulong and is also element 0 of the byte array passed to the controller.
        /// </summary>
        private TextBox[] m_scrtKeyTextBoxes;
        private ErrorProvider m_errorProvider;

        private ICyTransportHandler m_transportHandler;
        /// <summary>
        /// Derived from the current handler, so it changes whenever m_transportHandler is
        /// reassigned. Code that must act on the old options control has to read it before that
        /// reassignment.
        /// </summary>
        private CyTransportOptions TransportOptions { get { return (m_transportHandler != null) ? m_transportHandler.Options : null; } }

        private CyPortTable m_table;

        #endregion

        #region Constructor

        public CyBootLoaderHost()
        {
            InitializeComponent();
            CreateControl();
            AddHelp();

            // The table reports port picks through Selection_SelectionChanged. It receives the
            // shared settings object for both of its settings parameters.
            m_table = new CyPortTable(CyBootloaderHostController.SUPPORTED_PROTOCOLS, Selection_SelectionChanged, BootLoaderHostSettings, BootLoaderHostSettings);
            m_table.Dock = DockStyle.Fill;
            m_pnlPorts.Controls.Add(m_table);

            // This must exist before CyacdFileChanged runs below, because that handler sets icons
            // and errors on it.
            m_errorProvider = new ErrorProvider();
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            // We make assumption about order of indices
            m_cboxActiveApp.Items.Add("No change");
            // The combo indices line up with the active-image numbers. ExecuteOperation sends
            // SelectedIndex as a byte, and CyacdFileChanged selects index 1 or 2 straight from a
            // file-name suffix.
            m_cboxActiveApp.Items.Add("Image 1");
            m_cboxActiveApp.Items.Add("Image 2");
            m_cboxActiveApp.SelectedIndex = 0;

            m_txtFile.Text = BootLoaderHostSettings.SelectedFile;
            m_txtFile.TextChanged += CyacdFileChanged;
            m_openFileDialog.FileName = m_txtFile.Text;
            // Validates the restored path once, since setting Text above happened before the
            // handler was attached. If no port is selected yet, UpdateCommandEnablement stops at
            // the channel check and never reads m_scrtKeyTextBoxes, which is only assigned below.
            CyacdFileChanged(m_txtFile, null);

            ulong securityKey = BootLoaderHostSettings.SelectedSecurityKey;
            m_scrtKeyTextBoxes = new TextBox[] { m_txtboxScrtKey0, m_txtboxScrtKey1, m_txtboxScrtKey2, m_txtboxScrtKey3, m_txtboxScrtKey4, m_txtboxScrtKey5 };
            // Fills the boxes from the end, taking the low byte each time. For 0x0000AABBCCDDEEFF,
            // box 5 gets "FF" and box 0 gets "AA". Anything above the low 48 bits is discarded.
            for (Int32 index = m_scrtKeyTextBoxes.Length - 1; index >= 0; --index)
            {
                byte b = (byte)securityKey;
                securityKey >>= 8;
                m_scrtKeyTextBoxes[index].Text = b.ToString("X2");
                // Boxes take the checkbox state as it is now. The line after the loop restores the
                // saved value, and its CheckedChanged handler re-syncs them only if that value differs.
                m_scrtKeyTextBoxes[index].Enabled = m_chkboxUseScrtKey.Checked;
                m_scrtKeyTextBoxes[index].TextChanged += ScrtKeyTextChanged;
                m_scrtKeyTextBoxes[index].Validating += ScrtKeyValidator;
                m_scrtKeyTextBoxes[index].Validated += ScrtKeyValidated;
            }
            m_chkboxUseScrtKey.Checked = BootLoaderHostSettings.UseSecurityKey;

            // The final sync: commands reflect the restored state, and all inputs start enabled.
            UpdateCommandEnablement();
            EnableOptions(true);
        }
        #endregion

        #region Events

        private void Selection_SelectionChanged(object sender, CyPortSelectionChangedArgs e)
        {
            CyErr err = e.Err;
            CyPort port = e.Port;

            ICyTransportHandler handler = null;

            // Remove any of current device selections
            RemoveCurrentSettings();

            //If Port is selected, create new transport handler
            if (port != null)
            {
                // Create a new transport handler based on the selected port
                if (err.IsOk)
                {
                    // A port that reports an error leaves handler null. The options panel then
                    // stays empty and the actions stay disabled.
                    handler = port.CreateTransportHandler(BootLoaderHostSettings);
                    LogEvent(String.Format(Properties.Resources.EventDeviceSelected, port.Name) + Environment.NewLine + port.GetStatusReport());
                }
                else
                {
                    LogEvent(err.Message);
                }
            }

            UpdateDeviceConfiguration(handler);

            // Check if program action can be enabled
            UpdateCommandEnablement();

        }

        private void CyacdFileChanged(object sender, EventArgs e)
        {
            TextBox filename = sender as TextBox;
            m_errorProvider.SetIconAlignment(filename, ErrorIconAlignment.MiddleLeft);
            // Each edit first resets the combo to "No change", so an earlier suffix-based choice
            // does not outlive the file it came from.
            m_cboxActiveApp.SelectedIndex = 0;

            if (!String.IsNullOrEmpty(filename.Text))
            {
                CyErr fileErr = CyBootloaderHostController.ValidateCyacdFile(filename.Text);
                m_errorProvider.SetError(filename, fileErr.IsOk ? String.Empty : fileErr.Message);
                if (fileErr.IsOk)
                {
                    var name = Path.GetFileNameWithoutExtension(filename.Text);
                    // Looks for a trailing _1 or _2 in the file name. For "app_2.cyacd" the name
                    // is "app_2", the underscore sits at 3, the suffix "2" parses to 2, and Image
                    // 2 is selected. If the suffix doesn't parse, TryParse writes 0 into idx, so
                    // the selection is left alone. An underscore at position 0 is ignored.
                    var idx = name.LastIndexOf('_');
                    if (idx > 0)
                    {
                        Int32.TryParse(name.Substring(idx + 1), out idx);
                        if (idx == 1 || idx == 2)
                        {
                            m_cboxActiveApp.SelectedIndex = idx;
                        }
                    }
                }
            }
            else
            {
                // An empty path is not flagged as an error. A cue text is shown instead, and
                // UpdateCommandEnablement still keeps the actions disabled through
                // ValidateCyacdFile.
                CyBasic.SetCueText(filename, "Enter path to cyacd file");
                m_errorProvider.SetError(filename, String.Empty);
            }
            UpdateCommandEnablement();
        }

        private void ScrtKeyTextChanged(object sender, EventArgs e)
        {
            TextBox tbox = sender as TextBox;
            // Two characters complete a byte, so focus moves to the next box with its text
            // selected. The last box refocuses itself because of Math.Min.
            if (tbox.Text.Length == 2)
            {
                int curTextBox = Array.IndexOf(m_scrtKeyTextBoxes, tbox);
                if (curTextBox >= 0)
                {
                    int nextTextBox = Math.Min(m_scrtKeyTextBoxes.Length - 1, curTextBox + 1);
                    m_scrtKeyTextBoxes[nextTextBox].Focus();
                    m_scrtKeyTextBoxes[nextTextBox].SelectAll();
                }
            }
            UpdateCommandEnablement();
        }

        private void ScrtKeyValidator(object sender, System.ComponentModel.CancelEventArgs args)
        {
            TextBox tbox = sender as TextBox;
            String text = tbox.Text;
            // Exactly two hex digits are required. Cancelling keeps focus in the box until it is
            // corrected. The single error icon hangs on the shared hex label, so one message
            // covers all six boxes.
            if (String.IsNullOrEmpty(text) || text.Length != 2 || !CyBasic.IsASCIIHexDigit(text[0]) || !CyBasic.IsASCIIHexDigit(text[1]))
            {
                args.Cancel = true;
                m_errorProvider.SetIconAlignment(lblScrtKeyHex, ErrorIconAlignment.BottomLeft);
                m_errorProvider.SetError(lblScrtKeyHex, String.Format(Properties.Resources.ErrorInvalidHex, text));
                tbox.SelectAll();
            }
        }

        private void ScrtKeyValidated(object sender, EventArgs args)
        {
            // Clears the shared error as soon as any box passes. This can hide an error still
            // pending in another box.
            m_errorProvider.SetError(lblScrtKeyHex, String.Empty);
        }

        private void m_chkboxUseScrtKey_CheckedChanged(object sender, System.EventArgs e)
        {
            foreach (TextBox tbox in m_scrtKeyTextBoxes)
            {
                // Turning the key off also makes GetSecurityKeyAsByteArray return a null key, so
                // bad text in the disabled boxes no longer blocks actions.
                tbox.Enabled = m_chkboxUseScrtKey.Checked;
            }
            UpdateCommandEnablement();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CyBootLoaderHost_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save currently selected program file
            BootLoaderHostSettings.SelectedFile = m_txtFile.Text;
            BootLoaderHostSettings.UseSecurityKey = m_chkboxUseScrtKey.Checked;

            // Save table layout 
            m_table.SaveSettings();

            // Rebuilds the ulong in the same byte order the constructor uses to split it: each box
            // is shifted in from the right, box 0 first. &= keeps parsing every box while
            // remembering any failure. The stored key is replaced only if all six boxes parse.
            ulong securityKey = 0;
            bool securityKeyIsValid = true;
            byte securityKeyByte;
            foreach (TextBox tbox in m_scrtKeyTextBoxes)
            {
                securityKeyIsValid &= CyBasic.ParseByteStrict(@"0x" + tbox.Text, out securityKeyByte);
                securityKey <<= 8;
                securityKey += securityKeyByte;
            }
            if (securityKeyIsValid)
                BootLoaderHostSettings.SelectedSecurityKey = securityKey;

            // Save options
            if (TransportOptions != null)
            {
                // Options belong to the current handler. They are also saved in
                // RemoveCurrentSettings when the port changes.
                TransportOptions.SaveSettings();
            }
        }

        private void HandleTransportOptionsChanged(object sender, EventArgs e)
        {
            UpdateCommandEnablement();
        }

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = m_openFileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                m_txtFile.Text = m_openFileDialog.FileName;
            }
        }

        private void m_btnEraseAll_Click(object sender, EventArgs e)
        {
            ExecuteOperation(CyBootloadAction.ERASE);
        }

        private void m_btnVerify_Click(object sender, EventArgs e)
        {
            ExecuteOperation(CyBootloadAction.VERIFY);
        }

        private void m_btnProgram_Click(object sender, EventArgs e)
        {
            ExecuteOperation(CyBootloadAction.PROGRAM);
        }

        private void m_btnAbort_Click(object sender, EventArgs e)
        {
            m_lblStatus.Text = Properties.Resources.StatusAborting;
            // Only requests the stop. Re-enabling the inputs is left to the controller's
            // ActionFinished callback.
            CyBootLoaderUtils.CyBtldr_Abort();
        }

        private void m_menuSave_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = m_saveFileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // Writes the log line by line, including the blank separator lines LogEvent
                // appends, and overwrites any existing file.
                using (TextWriter textWriter = new StreamWriter(m_saveFileDialog.FileName))
                {
                    foreach (string lineText in m_txtLog.Lines)
                    {
                        textWriter.WriteLine(lineText);
                    }
                }
            }
        }

        private void m_menuClear_Click(object sender, EventArgs e)
        {
            m_txtLog.Clear();
        }

        private void m_menuTopics_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, m_helpFile);
        }

        private void m_menuAbout_Click(object sender, EventArgs e)
        {
            var app = CyBootLoaderHostApp.GetCurrentApp();
            using (CyAboutBox about = new CyAboutBox(app.Plugins))
            {
                about.ShowDialog(this);
            }
        }

        private void m_menuReference_Click(object sender, EventArgs e)
        {
            String refGuidePath = CyDocumentationPlugin.GetAppPlugin().SystemRefGuidesPath;
            CyWinShell.OpenFileInExternalApp(refGuidePath);
        }

        private void m_btnFilters_Click(object sender, EventArgs e)
        {
            using (CyPortFilter portFilter = new CyPortFilter(BootLoaderHostSettings))
            {
                DialogResult result = portFilter.ShowDialog();

                // Apply the filter
                if (result == DialogResult.OK)
                {
                    m_table.ApplyFilter();
                }
            }
        }

        #endregion
        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handlers this form attached. The table is disposed explicitly
                // because it was created in the constructor rather than through the designer's
                // components.
                m_btnBrowse.Click -= m_btnBrowse_Click;
                m_table.SelectionChanged -= Selection_SelectionChanged;
                m_menuOpen.Click -= m_btnBrowse_Click;
                m_menuEraseAll.Click -= m_btnEraseAll_Click;
                m_menuVerify.Click -= m_btnVerify_Click;
                m_menuProgram.Click -= m_btnProgram_Click;
                m_menuAbort.Click -= m_btnAbort_Click;
                m_menuExit.Click -= exitToolStripMenuItem_Click;
                m_btnEraseAll.Click -= m_btnEraseAll_Click;
                m_btnVerify.Click -= m_btnVerify_Click;
                m_btnProgram.Click -= m_btnProgram_Click;
                m_btnAbort.Click -= m_btnAbort_Click;
                m_txtFile.TextChanged -= CyacdFileChanged;

                foreach (TextBox tbox in m_scrtKeyTextBoxes)
                {
                    tbox.TextChanged -= ScrtKeyTextChanged;
                    tbox.Validating -= ScrtKeyValidator;
                    tbox.Validated -= ScrtKeyValidated;
                }

                // Must run before m_transportHandler is cleared; after that TransportOptions
                // returns null and the subscription could not be reached.
                if (TransportOptions != null)
                {
                    TransportOptions.OnOptionsChanged -= HandleTransportOptionsChanged;
                }

                m_transportHandler = null;
                if (components != null)
                {
                    components.Dispose();
                }

                m_table.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        private void AddHelp()
        {
            CyApp app = CyApp.GetCurrentApp();
            // The help file path is kept so the Help Topics menu can open it. The HelpProvider
            // points F1 help for the form at the same file.
            m_helpFile = Path.Combine(app.InstallLocation, @"documentation\help\bootloader_host.chm");

            HelpProvider helpProvider = new HelpProvider();
            helpProvider.HelpNamespace = m_helpFile;
            helpProvider.SetShowHelp(this, true);
            helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        private void EnableActions(bool actions, bool abort)
        {
            // Only verify requires a .cyacd file.
            bool isCyacdFile = false;
            // Path.GetExtension throws ArgumentException on some malformed paths. Catching it
            // leaves isCyacdFile false, which disables only verify.
            try
            {
                isCyacdFile = String.Equals(Path.GetExtension(m_txtFile.Text).ToLowerInvariant(), ".cyacd", StringComparison.InvariantCultureIgnoreCase);
            }
            catch (ArgumentException)
            {
            }

            // The toolbar buttons and menu items are set in matching pairs, so both routes to each
            // action share the same state.
            m_btnProgram.Enabled = actions;
            m_btnEraseAll.Enabled = actions;
            m_btnVerify.Enabled = actions && isCyacdFile;
            m_btnAbort.Enabled = abort;

            m_menuProgram.Enabled = actions;
            m_menuEraseAll.Enabled = actions;
            m_menuVerify.Enabled = actions && isCyacdFile;
            m_menuAbort.Enabled = abort;
        }

        private void EnableOptions(bool enable)
        {
            m_table.Enabled = enable;
            m_btnFilters.Enabled = enable;

            CyTransportOptions transportOptions = TransportOptions;
            if (transportOptions != null)
            {
                // Options for the selected port lock and unlock together with the rest of the
                // inputs during an operation.
                transportOptions.Enabled = enable;
            }

            m_txtFile.Enabled = enable;
            m_btnBrowse.Enabled = enable;
            m_menuOpen.Enabled = enable;
            m_btnOpen.Enabled = enable;
            m_cboxActiveApp.Enabled = enable;

            // Forces an immediate repaint so the lock is visible before a long operation starts.
            Refresh();
        }

        private void RemoveCurrentSettings()
        {
            if (TransportOptions != null)
            {
                TransportOptions.OnOptionsChanged -= HandleTransportOptionsChanged;
                TransportOptions.SaveSettings();
                // Detaching stops option edits on a discarded handler from reaching
                // UpdateCommandEnablement. Saving first keeps the edits made while the port was
                // selected.
                this.m_grpIfaceOptions.Controls.Remove(TransportOptions);
            }
        }

        private void UpdateDeviceConfiguration(ICyTransportHandler transportHandler)
        {
            if (transportHandler is CyI2cTransportHandler)
            {
                // I2C handlers are replaced by a wrapper before being stored. Everything after
                // this point, including TransportOptions and the controller, sees only the
                // wrapper.
                transportHandler = new CyI2cTransportWrapper(transportHandler as CyI2cTransportHandler);
            }
            // TransportOptions derives from this field, so the field must be assigned before the
            // options control is docked and subscribed below.
            this.m_transportHandler = transportHandler;

            if (TransportOptions != null)
            {
                // Add user control for the specific device, fill the layout
                TransportOptions.Dock = DockStyle.Fill;
                this.m_grpIfaceOptions.Controls.Add(TransportOptions);
                TransportOptions.OnOptionsChanged += HandleTransportOptionsChanged;
            }
        }

        private CyRsltOrErr<byte[]> GetSecurityKeyAsByteArray()
        {
            CyErr err = CyErr.Ok;
            byte[] result;
            // A null key with an Ok error means "no key". That is a valid result, and it is what
            // the controller receives when the checkbox is off.
            if (!m_chkboxUseScrtKey.Checked)
            {
                result = null;
            }
            else
            {
                result = new byte[m_scrtKeyTextBoxes.Length];
                byte b;
                // Stops at the first box that does not parse. The error then replaces the partly
                // filled array.
                for (int i = 0; i < m_scrtKeyTextBoxes.Length; i++)
                {
                    if (CyBasic.ParseByteStrict(@"0x" + m_scrtKeyTextBoxes[i].Text, out b))
                    {
                        result[i] = b;
                    }
                    else
                    {
                        err = new CyErr(String.Format(Properties.Resources.ErrorInvalidHex, m_scrtKeyTextBoxes[i]));
                        break;
                    }
                }
            }
            CyRsltOrErr<byte[]> rsltOrErr;
            if (err.IsOk)
                rsltOrErr = new CyRsltOrErr<byte[]>(result);
            else
                rsltOrErr = new CyRsltOrErr<byte[]>(err);

            return rsltOrErr;
        }
        #endregion

        #region Controller
        /// <summary>
        /// The checks stop at the first failure: channel, then file, then key, then transport
        /// options. Only pass or fail matters, and abort is always left disabled here because no
        /// operation is running.
        /// </summary>
        private void UpdateCommandEnablement()
        {
            // is a channel selected?
            CyErr err = CyErr.Ok;

            if (m_transportHandler == null)
            {
                err = new CyErr(Properties.Resources.ErrorNoChannelSelected);
            }

            // check cyacd file.
            if (err.IsOk)
            {
                err = CyBootloaderHostController.ValidateCyacdFile(m_txtFile.Text);
            }

            // check the key, make sure the key is not bad
            if (err.IsOk)
            {
                CyRsltOrErr<byte[]> key = GetSecurityKeyAsByteArray();
                err = key.Error;
                if (err.IsOk)
                {
                    // Runs only for a key that parsed; this includes the null key used when the
                    // checkbox is off.
                    err = CyBootloaderHostController.ValidateScrtKey(key.Value);
                }
            }

            // validate transport options
            if (err.IsOk)
            {
                err = CyBootloaderHostController.ValidateOptions(TransportOptions);
            }

            EnableActions(err.IsOk, false);
        }

        private void ExecuteOperation(CyBootloadAction action)
        {
            CyRsltOrErr<byte[]> scrtKey = GetSecurityKeyAsByteArray();
            CyErr err = scrtKey.Error;
            // Combo index 0, 1 or 2 becomes the active-app byte: 0 for "No change", otherwise the
            // image number.
            byte activeApp = (byte)m_cboxActiveApp.SelectedIndex;
            // A new controller is built for each run from the current inputs. It reports back
            // through LogEvent, ActionFinished and ProgressUpdate.
            CyBootloaderHostController controller = new CyBootloaderHostController(m_transportHandler, 
                                                                                    m_txtFile.Text, 
                                                                                    scrtKey.Value,
                                                                                    activeApp,
                                                                                    LogEvent, 
                                                                                    ActionFinished,
                                                                                    ProgressUpdate);

  
            // validate settings
            err = controller.ValidateSettings();

            // Whatever ValidateSettings returns decides whether the run starts; on failure its
            // message goes to the log and the UI stays unlocked.
            if (err.IsOk)
            {
                // update UI immediately
                m_lblStatus.Text = CyBootloaderHostController.GetStatusActionName(action);
                // Only abort remains enabled while the operation runs. ActionFinished reverses
                // this lock.
                EnableActions(false, true);
                EnableOptions(false);

                // start operation
                m_progressBar.Value = 0;
                // The progress bar is reset before this call, so an earlier run's value is not
                // shown.
                controller.ExecuteOperation(action);
            }
            else
            {
                LogEvent(err.Message);
            }
        }

        private void ActionFinished()
        {
            // Each callback checks InvokeRequired and re-posts itself with BeginInvoke, so a call
            // from a non-UI thread returns at once and the work runs later on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ActionFinished));
                return;
            }
            EnableActions(true, false);
            EnableOptions(true);
            m_lblStatus.Text = Properties.Resources.StatusReady;
        }

        private void LogEvent(string message)
        {
            if (m_txtLog.InvokeRequired)
            {
                m_txtLog.BeginInvoke(new Action<string>(LogEvent), new Object[] { message });
                return;
            }

            // Each entry is prefixed with a 12-hour time and AM/PM, for example "03:07:45 PM - ".
            String dtString = DateTime.Now.ToString("hh:mm:ss tt - ");
            String output = dtString + message + Environment.NewLine;
            m_txtLog.AppendText(output);

            // Scroll to end of LogWindow
            m_txtLog.SelectionStart = m_txtLog.Text.Length;
            // Scrolls after the message but before the blank separator line, so the view ends on
            // the new message.
            m_txtLog.ScrollToCaret();

            // Double space added at end of log message for better readability
            m_txtLog.AppendText(Environment.NewLine);
        }

        private void ProgressUpdate(int percent)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(ProgressUpdate), new Object[] { percent });
                return;
            }
            // The value is assigned unchecked; the controller has to keep percent within the bar's
            // range.
            m_progressBar.Value = percent;
        }
        #endregion
    }
}
