/*
 * Edits an ICyProtocolFilterSetting in a modal dialog. The constructor strips any "0x" prefix from
 * the stored USB vendor and product IDs, then copies every setting into the text boxes and check
 * boxes. The OK button's click handler writes the edited values back to the same object. Both ID
 * boxes share one Validating handler, which rejects non-hex characters, and one Validated handler,
 * which clears the error icon. Cancel skips validation, so the dialog can close with invalid text
 * still typed.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Tools.BootLoaderHost
{
    public class CyPortFilter : Form
    {
        private ErrorProvider m_errorProvider;
        private ICyProtocolFilterSetting m_filter;

        public CyPortFilter(ICyProtocolFilterSetting filter)
        {
            InitializeComponent();

            m_filter = filter;

            // The prefix is removed in the filter object itself, not only in the shown text, so
            // "0x1234" stays "1234" even if the dialog is later cancelled.
            if (m_filter.FilterUsbPid.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
            {
                m_filter.FilterUsbPid = m_filter.FilterUsbPid.Substring(2);
            }
            if (m_filter.FilterUsbVid.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
            {
                m_filter.FilterUsbVid = m_filter.FilterUsbVid.Substring(2);
            }

            m_txtUsbVid.Text = m_filter.FilterUsbVid;
            m_txtUsbPid.Text = m_filter.FilterUsbPid;
            // The designer starts this box checked. Loading false here raises CheckedChanged,
            // which disables both ID boxes to match.
            m_chkShowUsb.Checked = m_filter.FilterShowUsb;
            m_chkShowUart.Checked = m_filter.FilterShowUart;
            m_chkShowI2c.Checked = m_filter.FilterShowI2c;
            m_chkShowSpi.Checked = m_filter.FilterShowSpi;
            m_chkShowBle.Checked = m_filter.FilterShowBle;

            m_errorProvider = new ErrorProvider();

            // The same two handlers serve both ID boxes and tell them apart by sender.
            m_txtUsbVid.Validating += m_usbTextboxValidator;
            m_txtUsbVid.Validated += m_usbTextboxValidated;
            m_txtUsbPid.Validating += m_usbTextboxValidator;
            m_txtUsbPid.Validated += m_usbTextboxValidated;
        }

        private void cyOkButton1_Click(object sender, EventArgs e)
        {
            // Text is stored exactly as typed. An empty box is saved as an empty string, because
            // validation lets empty text through.
            m_filter.FilterUsbVid = m_txtUsbVid.Text;
            m_filter.FilterUsbPid = m_txtUsbPid.Text;
            m_filter.FilterShowUsb = m_chkShowUsb.Checked;
            m_filter.FilterShowUart = m_chkShowUart.Checked;
            m_filter.FilterShowI2c = m_chkShowI2c.Checked;
            m_filter.FilterShowSpi = m_chkShowSpi.Checked; 
            m_filter.FilterShowBle = m_chkShowBle.Checked;
        }

        /// <summary>
        /// The ID boxes only matter for USB, so they follow the USB check box.
        /// </summary>
        private void m_chkUsb_CheckedChanged(object sender, EventArgs e)
        {
            m_txtUsbPid.Enabled = m_chkShowUsb.Checked;
            m_txtUsbVid.Enabled = m_chkShowUsb.Checked;
        }

        private void m_usbTextboxValidator(object sender, CancelEventArgs e)
        {
            var box = sender as TextBox;

            // Empty text counts as valid. Only the characters are checked, so a hex string of any
            // length passes.
            if ((box != null) && !string.IsNullOrEmpty(box.Text))
            {
                bool valid = true;

                foreach (char c in box.Text)
                {
                    valid &= CyBasic.IsASCIIHexDigit(c);
                }

                if (!valid)
                {
                    // Cancelling keeps focus in the box, and selecting the text lets the user
                    // retype it at once.
                    e.Cancel = true;
                    box.SelectAll();
                    m_errorProvider.SetError(box, "Vendor ID and Product ID must be valid 2 byte hex values");
                }
            }
        }

        private void m_usbTextboxValidated(object sender, EventArgs e)
        {
            var box = sender as Control;

            if (box != null)
            {
                // An empty message removes the error icon shown by the validator.
                m_errorProvider.SetError(box, string.Empty);
            }
        }
        #region Dispose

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
            // The error provider is not in components, so it is not disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyPortFilter));
            this.m_chkShowUart = new System.Windows.Forms.CheckBox();
            this.m_chkShowUsb = new System.Windows.Forms.CheckBox();
            this.m_chkShowI2c = new System.Windows.Forms.CheckBox();
            this.m_chkShowBle = new System.Windows.Forms.CheckBox();
            this.m_lblUsbVid = new System.Windows.Forms.Label();
            this.m_txtUsbVid = new System.Windows.Forms.TextBox();
            this.m_txtUsbPid = new System.Windows.Forms.TextBox();
            this.m_lblUsbPid = new System.Windows.Forms.Label();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_chkShowSpi = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_chkShowUart
            // 
            resources.ApplyResources(this.m_chkShowUart, "m_chkShowUart");
            this.m_chkShowUart.Checked = true;
            this.m_chkShowUart.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowUart.Name = "m_chkShowUart";
            this.m_chkShowUart.UseVisualStyleBackColor = true;
            // 
            // m_chkShowUsb
            // 
            resources.ApplyResources(this.m_chkShowUsb, "m_chkShowUsb");
            this.m_chkShowUsb.Checked = true;
            this.m_chkShowUsb.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowUsb.Name = "m_chkShowUsb";
            this.m_chkShowUsb.UseVisualStyleBackColor = true;
            this.m_chkShowUsb.CheckedChanged += new System.EventHandler(this.m_chkUsb_CheckedChanged);
            // 
            // m_chkShowI2c
            // 
            resources.ApplyResources(this.m_chkShowI2c, "m_chkShowI2c");
            this.m_chkShowI2c.Checked = true;
            this.m_chkShowI2c.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowI2c.Name = "m_chkShowI2c";
            this.m_chkShowI2c.UseVisualStyleBackColor = true;
            // 
            // m_chkShowBle
            // 
            resources.ApplyResources(this.m_chkShowBle, "m_chkShowBle");
            this.m_chkShowBle.Checked = true;
            this.m_chkShowBle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowBle.Name = "m_chkShowBle";
            this.m_chkShowBle.UseVisualStyleBackColor = true;
            // 
            // m_lblUsbVid
            // 
            resources.ApplyResources(this.m_lblUsbVid, "m_lblUsbVid");
            this.m_lblUsbVid.Name = "m_lblUsbVid";
            // 
            // m_txtUsbVid
            // 
            resources.ApplyResources(this.m_txtUsbVid, "m_txtUsbVid");
            this.m_txtUsbVid.Name = "m_txtUsbVid";
            // 
            // m_txtUsbPid
            // 
            resources.ApplyResources(this.m_txtUsbPid, "m_txtUsbPid");
            this.m_txtUsbPid.Name = "m_txtUsbPid";
            // 
            // m_lblUsbPid
            // 
            resources.ApplyResources(this.m_lblUsbPid, "m_lblUsbPid");
            this.m_lblUsbPid.Name = "m_lblUsbPid";
            // 
            // cyOkButton1
            // 
            resources.ApplyResources(this.cyOkButton1, "cyOkButton1");
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyOkButton1.Click += new System.EventHandler(this.cyOkButton1_Click);
            // 
            // cyCancelButton1
            // 
            resources.ApplyResources(this.cyCancelButton1, "cyCancelButton1");
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // m_chkShowSpi
            // 
            resources.ApplyResources(this.m_chkShowSpi, "m_chkShowSpi");
            this.m_chkShowSpi.Checked = true;
            this.m_chkShowSpi.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowSpi.Name = "m_chkShowSpi";
            this.m_chkShowSpi.UseVisualStyleBackColor = true;
            // 
            // CyPortFilter
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_chkShowSpi);
            this.Controls.Add(this.cyCancelButton1);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_lblUsbPid);
            this.Controls.Add(this.m_txtUsbPid);
            this.Controls.Add(this.m_txtUsbVid);
            this.Controls.Add(this.m_lblUsbVid);
            this.Controls.Add(this.m_chkShowI2c);
            this.Controls.Add(this.m_chkShowBle);
            this.Controls.Add(this.m_chkShowUsb);
            this.Controls.Add(this.m_chkShowUart);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CyPortFilter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private CheckBox m_chkShowUart;
        private CheckBox m_chkShowUsb;
        private Label m_lblUsbVid;
        private TextBox m_txtUsbVid;
        private TextBox m_txtUsbPid;
        private Label m_lblUsbPid;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private NorleNo.Common.Base.Controls.CyCancelButton cyCancelButton1;
        private CheckBox m_chkShowI2c;
        private CheckBox m_chkShowBle;
        private CheckBox m_chkShowSpi;
    }
}
