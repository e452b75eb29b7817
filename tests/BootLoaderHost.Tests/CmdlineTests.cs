/*
 * Runs the bootloader host through TestSupport.Run with command-line arguments and checks the text
 * it prints against expected messages. Action builds the usual leading arguments (cyacd file,
 * port, protocol, action) and appends any extra switches. Some tests also read
 * TestSupport.FlashFile, the text file the simulated target writes. That file shows what the
 * target kept: rows as "array:row=bytes", plus the key and active app. The first test relies on
 * its own order of runs: program, verify, erase, then verify again, each run seeing what the
 * earlier ones left in the flash.
 */
using System.IO;
using NUnit.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost.Tests
{
    /// <summary>bootloader_host.exe started with arguments, as a person types them.</summary>
    [TestFixture]
    public class CmdlineTests
    {
        /// <summary>
        /// The file, port and protocol switches come first and the action is seventh. The entries
        /// in more follow, so args has 7 + more.Length entries: two extra arguments give nine.
        /// </summary>
        private static string Action(string file, string port, string protocol, string action, params string[] more)
        {
            string[] args = new string[7 + more.Length];
            new string[] { "-cyacd", file, "-setPort", port, "-setProtocol", protocol, action }.CopyTo(args, 0);
            more.CopyTo(args, 7);
            return TestSupport.Run(args);
        }

        [Test]
        public void ProgramThenVerifyInALaterRun_EraseClearsTheWholeArray()
        {
            string file = TestSupport.Cyacd("cmdline.cyacd", 4);
            string output = Action(file, "COM1", "CyBtldrProtocol_UART", "-program");
            StringAssert.Contains("The operation has started", output);
            StringAssert.Contains("25% complete", output);
            StringAssert.Contains("100% complete", output);
            StringAssert.Contains("The operation completed.", output);

            StringAssert.Contains("The operation completed.", Action(file, "COM1", "CyBtldrProtocol_UART", "-verify"));
            // The erase uses a different file (two.cyacd), yet row 0:0003 of cmdline.cyacd must be
            // gone and the later verify must fail. So erase is expected to clear rows that the
            // given file does not name.
            StringAssert.Contains("The operation completed.", Action(TestSupport.Cyacd("two.cyacd", 2), "COM1", "CyBtldrProtocol_UART", "-erase"));
            // "0:0003=" is the form the simulated target's Save writes for array 0, row 3: one hex
            // digit for the array, a colon, four hex digits for the row.
            StringAssert.DoesNotContain("0:0003=", File.ReadAllText(TestSupport.FlashFile));
            StringAssert.Contains("computes a different checksum", Action(file, "COM1", "CyBtldrProtocol_UART", "-verify"));
        }

        [Test]
        public void EveryProtocolProgramsAndVerifies()
        {
            string file = TestSupport.Cyacd("protocols.cyacd", 3, 200);
            string[,] ports =
            {
                { "USB Bridge 0001", "CyBtldrProtocol_I2C" },
                { "USB Bridge 0001", "CyBtldrProtocol_SPI" },
                { "USB Bridge 0001", "CyBtldrProtocol_UART" },
                { "USB HID Bootloader", "CyBtldrProtocol_USBFS" },
                { "FTDI Cable A1B2", "CyBtldrProtocol_FTDI" },
            };
            for (int i = 0; i < ports.GetLength(0); i++)
            {
                // Each port is erased first with the same file, so the program and verify that
                // follow start from a blank array. The erase output itself is not checked.
                TestSupport.Run("-cyacd", file, "-setPort", ports[i, 0], "-setProtocol", ports[i, 1], "-erase");
                // The protocol name is passed as the assertion message, so a failure names the
                // protocol that broke.
                StringAssert.Contains("The operation completed.", Action(file, ports[i, 0], ports[i, 1], "-program"), ports[i, 1]);
                StringAssert.Contains("The operation completed.", Action(file, ports[i, 0], ports[i, 1], "-verify"), ports[i, 1]);
            }
        }

        [Test]
        public void SecurityKeyAndActiveAppReachTheTarget()
        {
            string file = TestSupport.Cyacd("key.cyacd", 1);
            // The key 0x010203040506 is expected as key=010203040506 because the target stores the
            // key bytes as hex with the dashes removed. The active app is stored as the decimal
            // value of its byte.
            string output = Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setSecurityKey", "0x010203040506", "-setActiveApp", "2");
            StringAssert.Contains("The operation completed.", output);
            string flash = File.ReadAllText(TestSupport.FlashFile);
            StringAssert.Contains("key=010203040506", flash);
            StringAssert.Contains("active=2", flash);
        }

        [Test]
        public void GetPortsListsTheChannels()
        {
            // -getPorts is given together with an action. Only the names of the simulated channels
            // are checked in the listing.
            string output = TestSupport.Run("-getPorts", "-program");
            StringAssert.Contains("List of found ports", output);
            foreach (string port in new string[] { "USB Bridge 0001", "COM1", "USB HID Bootloader", "FTDI Cable A1B2" })
            {
                StringAssert.Contains(port, output);
            }
        }

        [Test]
        public void ArgumentErrors()
        {
            string file = TestSupport.Cyacd("args.cyacd", 1);
            StringAssert.Contains("Expected exactly one action (-program, -erase, -verify)", TestSupport.Run("-cyacd", file));
            StringAssert.Contains("Expected exactly one action", TestSupport.Run("-program", "-verify", "-cyacd", file));
            StringAssert.Contains("Expected more command line arguments", TestSupport.Run("-program", "-cyacd"));
            StringAssert.Contains("No command line argument to set cyacd file", TestSupport.Run("-program"));
            // Here the file name alone carries the error; no app.hex is made by this test.
            StringAssert.Contains("Invalid cyacd File", TestSupport.Run("-program", "-cyacd", "app.hex"));
            StringAssert.Contains("No command line argument to set channel", TestSupport.Run("-program", "-cyacd", file));
            StringAssert.Contains("Channel: NoSuchPort not found", Action(file, "NoSuchPort", "CyBtldrProtocol_UART", "-program"));
            StringAssert.Contains("CyBtldrProtocol_BLE is not a valid protocol", Action(file, "COM1", "CyBtldrProtocol_BLE", "-program"));
            StringAssert.Contains("COM1 does not carry SPI", Action(file, "COM1", "CyBtldrProtocol_SPI", "-program"));
            // 0x1000000000000 is one more than the largest six-byte value (0xFFFFFFFFFFFF), so it
            // cannot fit the six-byte key and must be refused.
            StringAssert.Contains("Invalid security key", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setSecurityKey", "0x1000000000000"));
            StringAssert.Contains("Invalid app number: 3. Value must be either 1 or 2.", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setActiveApp", "3"));
            // missing.cyacd is not created by this test, so opening it fails.
            StringAssert.Contains("error reading the specified file", Action(Path.Combine(TestSupport.Dir, "missing.cyacd"), "COM1", "CyBtldrProtocol_UART", "-program"));
        }

        [Test]
        public void SetPortConfigIsApplied_UnknownNameIsAnError()
        {
            string file = TestSupport.Cyacd("config.cyacd", 1);
            // The simulated target listens at 115200 baud: another rate loses every byte.
            StringAssert.Contains("Were unable to successfully read", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setPortConfig", "BaudRate", "57600"));
            StringAssert.Contains("The operation completed.", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setPortConfig", "BaudRate", "115200"));
            // Speed belongs to the I2C and SPI options but not to UART, whose fields are BaudRate,
            // DataBits, Parity and StopBits. So the name itself is rejected.
            StringAssert.Contains("Unknown port option Speed", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setPortConfig", "Speed", "1"));
            // "x" fails the positive-number check that guards BaudRate, so the name is accepted
            // but the value is refused.
            StringAssert.Contains("x is not a valid value for BaudRate", Action(file, "COM1", "CyBtldrProtocol_UART", "-program", "-setPortConfig", "BaudRate", "x"));
        }
    }
}
