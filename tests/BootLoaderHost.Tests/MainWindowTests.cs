/*
 * Tests open the bootloader host window and drive it through its controls, which are found by
 * name; private fields such as the file dialogs and the error provider are reached by reflection.
 * Application.DoEvents and TestSupport.Pump let the window's events and background actions run
 * before each check. A modal dialog blocks the call that opens it, so WhenOpen arms a timer
 * beforehand that acts on the dialog from inside its modal loop. Every test shares one settings
 * object, so each test sets what it needs before Open, and Close resets the filters and the
 * selected device afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.BootLoaderHost;
using NorleNo.Common.Transport.GUI;
using NorleNo.Framework;
using NUnit.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost.Tests
{
    /// <summary>The main window, driven as a person drives it.</summary>
    [TestFixture]
    public class MainWindowTests
    {
        private CyBootLoaderHost m_window;

        /// <summary>
        /// Returns the same application-wide instance on each get; values set here are what the
        /// window reads when it opens.
        /// </summary>
        private static CyBootLoaderHostSettings Settings
        {
            get { return CyApp.AquireSettings<CyBootLoaderHostSettings>(); }
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches all nested controls and takes the first match; an absent name throws rather
            // than returning null.
            return (T)m_window.Controls.Find(name, true)[0];
        }

        private ToolStripItem Menu(string name)
        {
            // Looks only one level down, in each top-level menu's drop-down items, and throws
            // ArgumentException when no menu holds the name.
            foreach (ToolStripMenuItem menu in m_window.MainMenuStrip.Items)
            {
                if (menu.DropDownItems.ContainsKey(name)) return menu.DropDownItems[name];
            }
            throw new ArgumentException(name);
        }

        /// <summary>
        /// Sets the file name on the window's private dialog, so a dialog accepted through WhenOpen
        /// returns this path.
        /// </summary>
        private void SetDialogFile(string field, string file)
        {
            ((FileDialog)typeof(CyBootLoaderHost).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_window)).FileName = file;
        }

        private ToolStripItem Button(string name)
        {
            return Find<ToolStrip>("m_toolStrip").Items[name];
        }

        private ListView Ports
        {
            // The port list sits two levels down, as the first child of the panel's first child.
            get { return (ListView)Find<Panel>("m_pnlPorts").Controls[0].Controls[0]; }
        }

        private string Log
        {
            get { return Find<RichTextBox>("m_txtLog").Text; }
        }

        private string Error(Control control)
        {
            FieldInfo field = typeof(CyBootLoaderHost).GetField("m_errorProvider", BindingFlags.NonPublic | BindingFlags.Instance);
            // GetError gives an empty string when the control has no error, which the tests
            // compare against.
            return ((ErrorProvider)field.GetValue(m_window)).GetError(control);
        }

        private void Open()
        {
            m_window = new CyBootLoaderHost();
            m_window.Show();
            // Lets the load and show handlers run, so the ports, file and key are filled in before
            // the test looks.
            Application.DoEvents();
        }

        private void SelectPort(string channel, string protocol)
        {
            foreach (ListViewItem item in Ports.Items)
            {
                // Deselects every other row, so at most one port stays selected, matched on both
                // the channel name and the protocol column.
                item.Selected = item.Text == channel && item.SubItems[1].Text == protocol;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Held in a field so Close can dispose it when the expected dialog never opened.
        /// </summary>
        private Timer m_timer;

        /// <summary>Runs a modal dialog's part when it opens.</summary>
        private void WhenOpen<T>(Action<T> act) where T : Form
        {
            // Must be called before the click that opens the dialog, since that click does not
            // return until the dialog closes; the Windows Forms timer still ticks inside the
            // dialog's modal loop.
            m_timer = new Timer { Interval = 50 };
            m_timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // With T as Form, this matches whichever visible modal form is found first.
                    if (form is T && form.Visible && form.Modal)
                    {
                        // Stopped before acting, so the action runs only once even if it leaves
                        // the dialog open.
                        m_timer.Stop();
                        act((T)form);
                        return;
                    }
                }
            };
            m_timer.Start();
        }

        [TearDown]
        public void Close()
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
            }
            if (m_window != null && !m_window.IsDisposed)
            {
                m_window.Close();
            }
            // Only these settings are reset; the file and key are set again by each test that
            // depends on them.
            Settings.SelectedDevice = "";
            Settings.FilterShowUart = true;
            Settings.FilterUsbVid = "";
            Settings.FilterUsbPid = "";
        }

        [Test]
        public void OpensWithPortsAndRestoresFileKeyAndPort()
        {
            string file = TestSupport.Cyacd("restore.cyacd", 1);
            Settings.SelectedFile = file;
            // The first key box shows the highest byte and the sixth the lowest: 0x112233445566
            // puts "11" in box 0 and "66" in box 5.
            Settings.SelectedSecurityKey = 0x112233445566;
            Settings.UseSecurityKey = true;
            Settings.SelectedDevice = "COM1 (UART)";
            Open();

            // This is the number of channel and protocol rows the transport offers when no filter
            // is set.
            Assert.AreEqual(6, Ports.Items.Count);
            Assert.AreEqual(file, Find<TextBox>("m_txtFile").Text);
            Assert.AreEqual("11", Find<TextBox>("m_txtboxScrtKey0").Text);
            Assert.AreEqual("66", Find<TextBox>("m_txtboxScrtKey5").Text);
            Assert.IsTrue(Find<TextBox>("m_txtboxScrtKey3").Enabled);
            Assert.AreEqual("COM1", Ports.SelectedItems[0].Text);
            StringAssert.Contains("Device selected: COM1 (UART)", Log);
        }

        [Test]
        public void SelectingAPortShowsItsOptionsAndEnablesActions()
        {
            Settings.SelectedFile = TestSupport.Cyacd("select.cyacd", 1);
            Settings.UseSecurityKey = false;
            Open();
            // The actions stay disabled until a port is selected.
            Assert.IsFalse(Button("m_btnProgram").Enabled);

            SelectPort("USB Bridge 0001", "I2C");
            StringAssert.Contains("Device selected: USB Bridge 0001 (I2C)", Log);
            StringAssert.Contains("Protocols: I2C, SPI, UART", Log);
            CyTransportOptions options = (CyTransportOptions)Find<Panel>("m_grpIfaceOptions").Controls[0];
            Assert.IsTrue(Button("m_btnProgram").Enabled);
            Assert.IsTrue(Menu("m_menuVerify").Enabled);

            // The second control of the options panel is the I2C address box; an unparsable value
            // disables Program, and a valid one enables it again.
            TextBox address = (TextBox)options.Controls[1];
            address.Text = "zz";
            Assert.IsFalse(Button("m_btnProgram").Enabled);
            address.Text = "0x08";
            Assert.IsTrue(Button("m_btnProgram").Enabled);
        }

        [Test]
        public void ChoosingAFile()
        {
            Settings.SelectedFile = "";
            Open();
            TextBox box = Find<TextBox>("m_txtFile");
            // An empty file box shows a hint through a child control.
            Assert.AreEqual("Enter path to cyacd file", box.Controls[0].Text);
            Assert.IsTrue(box.Controls[0].Visible);

            box.Text = Path.Combine(TestSupport.Dir, "missing.cyacd");
            Assert.AreEqual("Bootloader Host experienced an error reading the specified file.", Error(box));
            box.Text = TestSupport.Cyacd("notes.txt", 1);
            // A file that exists but is not a cyacd file still sets an error.
            Assert.AreNotEqual("", Error(box));

            // The numeric suffix of the file name chooses the active image: "_2" gives Image 2,
            // while "_7" leaves "No change".
            box.Text = TestSupport.Cyacd("app_2.cyacd", 1);
            Assert.AreEqual("", Error(box));
            Assert.AreEqual("Image 2", Find<ComboBox>("m_cboxActiveApp").Text);
            box.Text = TestSupport.Cyacd("app_7.cyacd", 1);
            Assert.AreEqual("No change", Find<ComboBox>("m_cboxActiveApp").Text);

            string chosen = TestSupport.Cyacd("app_1.cyacd", 1);
            SetDialogFile("m_openFileDialog", chosen);
            // The file dialog is accepted through its AcceptButton as soon as it opens modally.
            WhenOpen<Form>(dialog => dialog.AcceptButton.PerformClick());
            Menu("m_menuOpen").PerformClick();
            Assert.AreEqual(chosen, box.Text);
            Assert.AreEqual("Image 1", Find<ComboBox>("m_cboxActiveApp").Text);
        }

        [Test]
        public void SecurityKeyBoxes()
        {
            Settings.UseSecurityKey = false;
            Open();
            TextBox first = Find<TextBox>("m_txtboxScrtKey0");
            Assert.IsFalse(first.Enabled);
            Find<CheckBox>("m_chkboxUseScrtKey").Checked = true;
            Assert.IsTrue(first.Enabled);

            first.Focus();
            // Two hex digits fill a box and move focus to the next one.
            first.Text = "AB";
            Assert.IsTrue(Find<TextBox>("m_txtboxScrtKey1").Focused);

            first.Text = "ZZ";
            first.Focus();
            // Validation fails on the non-hex digits, reports the error against the hex label and
            // keeps focus in the box.
            Assert.IsFalse(m_window.ValidateChildren());
            StringAssert.Contains("not a valid HEX file", Error(Find<Label>("lblScrtKeyHex")));
            Assert.IsTrue(first.Focused);
            first.Text = "AB";
            Assert.IsTrue(m_window.ValidateChildren());
            Assert.AreEqual("", Error(Find<Label>("lblScrtKeyHex")));
        }

        [Test]
        public void ProgramVerifyEraseAndAbortFromTheWindow()
        {
            Settings.SelectedFile = TestSupport.Cyacd("window.cyacd", 3);
            Settings.UseSecurityKey = false;
            Settings.SelectedDevice = "USB Bridge 0001 (SPI)";
            Open();
            // The progress bar lives in the status strip, not in the tool strip.
            ToolStripProgressBar progress = (ToolStripProgressBar)((StatusStrip)Find<StatusStrip>("m_statusStrip")).Items["m_progressBar"];

            foreach (string action in new string[] { "m_btnProgram", "m_btnVerify", "m_btnEraseAll" })
            {
                Find<RichTextBox>("m_txtLog").Clear();
                Button(action).PerformClick();
                // The file box is disabled while an action runs and enabled again when it ends.
                Assert.IsFalse(Find<TextBox>("m_txtFile").Enabled);
                Assert.IsTrue(TestSupport.Pump(() => Log.Contains("The last action")), action);
                Assert.IsTrue(TestSupport.Pump(() => Find<TextBox>("m_txtFile").Enabled));
                StringAssert.Contains("The last action was successful", Log, action);
                // Each successful action leaves the progress bar full.
                Assert.AreEqual(100, progress.Value);
            }
            // The loop ended with Erase All, so the flash no longer holds the file's rows and
            // verifying fails with a checksum mismatch.
            Button("m_btnVerify").PerformClick();
            Assert.IsTrue(TestSupport.Pump(() => Log.Contains("The last action failed")));
            StringAssert.Contains("computes a different checksum", Log);

            // 512 rows of 256 bytes keep programming running long enough to abort it part way.
            Find<TextBox>("m_txtFile").Text = TestSupport.Cyacd("abort.cyacd", 512, 256);
            Find<RichTextBox>("m_txtLog").Clear();
            Button("m_btnProgram").PerformClick();
            // Waits until programming is under way, so the abort lands during the action.
            Assert.IsTrue(TestSupport.Pump(() => progress.Value > 0));
            Assert.IsTrue(Button("m_btnAbort").Enabled);
            Button("m_btnAbort").PerformClick();
            Assert.IsTrue(TestSupport.Pump(() => Log.Contains("The last action")));
            StringAssert.Contains("Operation aborted by user", Log);
            // After the abort, the inputs are enabled again and Abort is disabled.
            Assert.IsTrue(TestSupport.Pump(() => Find<TextBox>("m_txtFile").Enabled && !Button("m_btnAbort").Enabled));
        }

        [Test]
        public void SaveAndClearLog()
        {
            Open();
            string saved = Path.Combine(TestSupport.Dir, "saved.log");
            SetDialogFile("m_saveFileDialog", saved);
            WhenOpen<Form>(dialog => dialog.AcceptButton.PerformClick());
            Menu("m_menuSave").PerformClick();
            // The saved file holds exactly the log box's lines.
            CollectionAssert.AreEqual(Find<RichTextBox>("m_txtLog").Lines, File.ReadAllLines(saved));

            Menu("m_menuClear").PerformClick();
            Assert.AreEqual("", Log);
        }

        [Test]
        public void ExitKeepsTheSettingsForTheNextRun()
        {
            string file = TestSupport.Cyacd("exit.cyacd", 1);
            Settings.SelectedFile = "";
            Open();
            Find<TextBox>("m_txtFile").Text = file;
            Find<CheckBox>("m_chkboxUseScrtKey").Checked = true;
            // The sixth box holds the lowest byte of the key, so "0F" appears as key & 0xFF.
            Find<TextBox>("m_txtboxScrtKey5").Text = "0F";
            SelectPort("USB Bridge 0001", "UART");
            CyTransportOptions options = (CyTransportOptions)Find<Panel>("m_grpIfaceOptions").Controls[0];
            Assert.IsTrue(options.SetValue("Parity", "Even").IsOk);

            Menu("m_menuExit").PerformClick();
            Assert.IsTrue(m_window.IsDisposed);
            // Saving and reloading shows that the values written on exit reach the stored
            // settings, not only the object in memory.
            CyApp.SaveSettings();
            Settings.Reload();
            Assert.AreEqual(file, Settings.SelectedFile);
            Assert.IsTrue(Settings.UseSecurityKey);
            Assert.AreEqual(0x0FUL, Settings.SelectedSecurityKey & 0xFF);
            Assert.AreEqual("USB Bridge 0001 (UART)", Settings.SelectedDevice);
            StringAssert.Contains("UART.Parity=Even", Settings.PortOptions);
            // Parity goes back to None, so the stored port options do not affect later tests.
            Settings.PortOptions = Settings.PortOptions.Replace("UART.Parity=Even", "UART.Parity=None");
        }

        [Test]
        public void PortFilter()
        {
            // The dialog shows this VID without its "0x" prefix.
            Settings.FilterUsbVid = "0x04B4";
            Open();
            WhenOpen<CyPortFilter>(dialog =>
            {
                TextBox vid = (TextBox)dialog.Controls.Find("m_txtUsbVid", true)[0];
                Assert.AreEqual("04B4", vid.Text);
                vid.Focus();
                vid.Text = "XYZ";
                // A non-hex VID fails the dialog's validation.
                Assert.IsFalse(dialog.ValidateChildren());
                vid.Text = "04B4";
                ((CheckBox)dialog.Controls.Find("m_chkShowUart", true)[0]).Checked = false;
                ((Button)dialog.Controls.Find("cyOkButton1", true)[0]).PerformClick();
            });
            Find<Button>("m_btnFilters").PerformClick();
            // Clearing Show UART and pressing OK stores the filter and drops the UART rows from
            // the port list.
            Assert.IsFalse(Settings.FilterShowUart);
            CollectionAssert.AreEqual(new string[] { "I2C", "SPI", "USBFS" }, Protocols());

            Settings.FilterUsbPid = "1234";
            // Cancel leaves the PID that was set directly, and the list is not rebuilt, so the
            // protocols stay the same.
            WhenOpen<CyPortFilter>(dialog => ((Button)dialog.Controls.Find("cyCancelButton1", true)[0]).PerformClick());
            Find<Button>("m_btnFilters").PerformClick();
            Assert.AreEqual("1234", Settings.FilterUsbPid);
            CollectionAssert.AreEqual(new string[] { "I2C", "SPI", "USBFS" }, Protocols());

            // OK with the PID setting already at 1234 applies that filter, and the USBFS row drops
            // out.
            WhenOpen<CyPortFilter>(dialog => ((Button)dialog.Controls.Find("cyOkButton1", true)[0]).PerformClick());
            Find<Button>("m_btnFilters").PerformClick();
            CollectionAssert.AreEqual(new string[] { "I2C", "SPI" }, Protocols());
        }

        /// <summary>A program on PATH, or named by the variable, that writes what it was given into a file.</summary>
        private static string FakeProgram(string name, string variable = null)
        {
            string dir = Path.Combine(TestSupport.Dir, "fakebin");
            Directory.CreateDirectory(dir);
            string program = Path.Combine(dir, name);
            // The script writes its arguments to a file next to itself, named as the path it was
            // run by plus ".out".
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
            // Removes output from an earlier run, so a File.Exists check waits for this run's
            // output.
            File.Delete(program + ".out");
            // Either the variable names the script directly, or the script's folder goes first on
            // PATH, so the script is found before any real program of that name.
            if (variable != null) Environment.SetEnvironmentVariable(variable, program);
            else Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));
            return program + ".out";
        }

        [Test]
        public void HelpTopicsReferenceGuideAndAbout()
        {
            Open();
            string viewed = FakeProgram("viewer", "MONO_HELP_VIEWER");
            Menu("m_menuTopics").PerformClick();
            Assert.IsTrue(TestSupport.Pump(() => File.Exists(viewed)));
            string install = CyApp.GetCurrentApp().InstallLocation;
            // Backslashes are turned into slashes before comparing with the path built here.
            StringAssert.StartsWith(Path.Combine(install, "documentation/help/bootloader_host.chm"), File.ReadAllText(viewed).Replace('\\', '/'));

            string opened = FakeProgram("xdg-open");
            Menu("m_menuReference").PerformClick();
            Assert.IsTrue(TestSupport.Pump(() => File.Exists(opened)));
            StringAssert.StartsWith(Path.Combine(install, "documentation", "system_reference_guide.pdf"), File.ReadAllText(opened));

            string[] plugins = null;
            WhenOpen<CyAboutBox>(about =>
            {
                ListView list = (ListView)about.Controls[0];
                plugins = new string[list.Items.Count];
                for (int i = 0; i < plugins.Length; i++) plugins[i] = list.Items[i].Text + " " + list.Items[i].SubItems[1].Text;
                about.Close();
            });
            Menu("m_menuAbout").PerformClick();
            // The about box lists two plugins; the first is the transport plugin with its assembly
            // version.
            Assert.AreEqual(2, plugins.Length);
            Assert.AreEqual("Transport " + typeof(NorleNo.Common.Transport.CyTransportPlugin).Assembly.GetName().Version, plugins[0]);
        }

        private string[] Protocols()
        {
            string[] protocols = new string[Ports.Items.Count];
            // Reads the protocol column of each port row, in list order.
            for (int i = 0; i < protocols.Length; i++) protocols[i] = Ports.Items[i].SubItems[1].Text;
            return protocols;
        }
    }
}
