/*
 * Tests run the bootloader host controller against the simulated target, over channels looked up
 * by name in the transport plugin's channel managers. Handler turns a channel name and protocol
 * into a transport handler. Run drives one action through the controller the way the window does:
 * it collects log messages in the shared m_log and waits on the completion callback. The remaining
 * tests check the older Execute entry point, settings validation and the decoding of error codes
 * into messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.BootLoaderHost;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.CyAutomation;
using NUnit.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost.Tests
{
    /// <summary>The controller over the native library, the transport wrappers and the target.</summary>
    [TestFixture]
    public class ControllerTests
    {
        /// <summary>
        /// Filled by Run's log callback and cleared at the start of each Run, so it holds only the
        /// latest action's messages.
        /// </summary>
        private readonly List<string> m_log = new List<string>();

        private static ICyTransportHandler Handler(string channelName, CyAutoDbgProtocol protocol)
        {
            // Scans every channel manager and uses the first channel whose name matches exactly.
            foreach (ICyChannelMgr mgr in CyTransportPlugin.GetAppPlugin().TransportManager.ChannelManagers)
            {
                foreach (ICyTransportChannel channel in mgr.Channels)
                {
                    if (channel.Name == channelName)
                    {
                        ICyTransportHandler handler = new CyPort(channel, protocol).CreateTransportHandler(CyApp.AquireSettings<CyBootLoaderHostSettings>());
                        // An I2C handler is returned inside a CyI2cTransportWrapper; any other
                        // handler type is returned as created.
                        return (handler is CyI2cTransportHandler) ? new CyI2cTransportWrapper((CyI2cTransportHandler)handler) : handler;
                    }
                }
            }
            // Thrown when no channel has that name; the message is the name itself.
            throw new ArgumentException(channelName);
        }

        /// <summary>Runs the action as the main window does; returns the log.</summary>
        private string Run(ICyTransportHandler handler, string file, CyBootloadAction action)
        {
            m_log.Clear();
            ManualResetEvent done = new ManualResetEvent(false);
            CyBootloaderHostController controller = new CyBootloaderHostController(handler, file, null, 0,
                message => { lock (m_log) m_log.Add(message); }, () => done.Set(), percent => { });
            controller.ExecuteOperation(action);
            // Fails the test if the done callback does not fire within 60 seconds.
            Assert.IsTrue(done.WaitOne(60000), "the action did not finish");
            lock (m_log) return String.Join("\n", m_log);
        }

        [Test]
        public void I2cAddressWithoutTargetFailsToWrite()
        {
            ICyTransportHandler handler = Handler("USB Bridge 0001", CyAutoDbgProtocol.CyBtldrProtocol_I2C);
            // No device answers at 0x09, so programming must fail with both the not-acknowledged
            // error and the write error.
            Assert.IsTrue(handler.SetParameter("CyBtldrProtocol_I2C", "Address", "0x09").IsOk);
            try
            {
                string log = Run(handler, TestSupport.Cyacd("addr.cyacd", 1), CyBootloadAction.PROGRAM);
                StringAssert.Contains("No device acknowledged address 0x09", log);
                StringAssert.Contains("unable to successfully write", log);
            }
            finally
            {
                // Puts the address back to 0x08 and saves it, so the saved option does not carry
                // into later tests that use the same channel.
                handler.SetParameter("CyBtldrProtocol_I2C", "Address", "0x08");
                handler.Options.SaveSettings();
            }
        }

        [Test]
        public void FileErrorsAndDeviceMismatch()
        {
            ICyTransportHandler handler = Handler("COM1", CyAutoDbgProtocol.CyBtldrProtocol_UART);
            string bad = TestSupport.Cyacd("bad.cyacd", 2);
            // Each row line that Cyacd writes starts with array byte 00, so ":00" becomes ":G0", a
            // non-hex character at the start of every row.
            File.WriteAllText(bad, File.ReadAllText(bad).Replace(":00", ":G0"));
            StringAssert.Contains("supplied data contains an error", Run(handler, bad, CyBootloadAction.PROGRAM));

            // The header differs from the simulated target's default one, so verifying must report
            // that the device has not been identified.
            string other = TestSupport.Cyacd("other.cyacd", 1, 64, "1E9602AB0000");
            StringAssert.Contains("has not been identified", Run(handler, other, CyBootloadAction.VERIFY));

            // One row starting at 0x200, which is row 512; the target rejects it as not a valid
            // row number.
            string outside = TestSupport.Cyacd("outside.cyacd", 1, 64, "1E9602AA0000", 0x200);
            StringAssert.Contains("not a valid row number", Run(handler, outside, CyBootloadAction.PROGRAM));
        }

        [Test]
        public void UnreadableFileStillCompletes()
        {
            ICyTransportHandler handler = Handler("COM1", CyAutoDbgProtocol.CyBtldrProtocol_UART);
            // A missing file still ends the action and signals done, with a "was not found"
            // message in the log.
            StringAssert.Contains("was not found", Run(handler, Path.Combine(TestSupport.Dir, "gone.cyacd"), CyBootloadAction.VERIFY));
        }

        [Test]
        public void OlderWindowExecuteReportsTheActionName()
        {
            ICyTransportHandler handler = Handler("COM1", CyAutoDbgProtocol.CyBtldrProtocol_UART);
            string file = TestSupport.Cyacd("older.cyacd", 2);
            int rows = 0, result = -1;
            string name = null;
            ManualResetEvent done = new ManualResetEvent(false);
            new CyBootloaderHostController().Execute(CyBootloadAction.PROGRAM, "Programming...", "Program", handler, file,
                (arrayId, row) => rows++, (err, actionName) => { result = err; name = actionName; done.Set(); });
            Assert.IsTrue(done.WaitOne(60000));
            Assert.AreEqual(0, result);
            Assert.AreEqual("Program", name);
            Assert.AreEqual(2, rows);
        }

        [Test]
        public void ValidateSettingsReportsEveryError()
        {
            // A null handler, a file name that cannot be read and a three-byte key array make
            // three separate checks fail.
            CyBootloaderHostController controller = new CyBootloaderHostController(null, "app.hex", new byte[3], 0, null, null, null);
            string message = controller.ValidateSettings().Message;
            // Each error sits in the one message on its own line, preceded by a newline.
            StringAssert.Contains(Environment.NewLine + "Bootloader Host experienced an error reading the specified file.", message);
            StringAssert.Contains(Environment.NewLine + "Please specify a key", message);
            StringAssert.Contains(Environment.NewLine + "Transport configuration option is incorrect.", message);
        }

        [Test]
        public void ErrorCodesAreDecoded()
        {
            Assert.AreEqual("The operation completed successfully.", CyBootLoaderUtils.GetErrorMessage(0));
            StringAssert.Contains("computes a different checksum", CyBootLoaderUtils.GetErrorMessage(8));
            StringAssert.StartsWith("Operation aborted by user", CyBootLoaderUtils.GetErrorMessage(255));
            // A code with a group part gives the group's message followed by the detail message,
            // as 0x2003 and 0x4001 show.
            string comm = CyBootLoaderUtils.GetErrorMessage(0x2003);
            StringAssert.StartsWith("An error occurred during communication", comm);
            StringAssert.Contains("Were unable to successfully read return data", comm);
            string btldr = CyBootLoaderUtils.GetErrorMessage(0x4001);
            StringAssert.StartsWith("The device is in bootloader mode but requires firmware", btldr);
            StringAssert.Contains("The incorrect key has been supplied", btldr);
            // Unknown codes are shown as numbers: 0x400E gives "0xE", 13 stays "13", and 0x6003
            // appears in decimal as 16387.
            StringAssert.Contains("0xE", CyBootLoaderUtils.GetErrorMessage(0x400E));
            StringAssert.Contains("13", CyBootLoaderUtils.GetErrorMessage(13));
            StringAssert.Contains("16387", CyBootLoaderUtils.GetErrorMessage(0x6003));
        }
    }
}
