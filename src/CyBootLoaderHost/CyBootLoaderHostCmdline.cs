using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using NorleNo.Framework;

using NorleNo.CyAutomation;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Tools.BootLoaderHost;
using NorleNo.Common.Tools.CyBootLoaderHost.Properties;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// This class performs the bootloading sequence when the host is used with cmdline arguments
    /// </summary>
    public class CyBootLoaderHostCmdline
    {
        // Keys for the command line arguments
        private const string KEY_SET_CYACD_FILE = "-cyacd";
        private const string KEY_SET_PORT = "-setPort";
        private const string KEY_SET_PROTOCOL = "-setProtocol";
        private const string KEY_SET_SECURITY_KEY = "-setSecurityKey";
        private const string KEY_SET_PORT_CONFIG = "-setPortConfig";
        private const string KEY_SET_ACTIVE_APP = "-setActiveApp";
        private const string KEY_PROGRAM = "-program";
        private const string KEY_ERASE = "-erase";
        private const string KEY_VERIFY = "-verify";
        private const string KEY_GET_PORTS = "-getPorts";

        // Current ports bootloader host can connect
        private CyTransportMgr m_hwMgr;
        //Handler
        private ICyTransportHandler m_handler;
        /// <summary>
        /// Each read asks the app for the shared settings object again; nothing is cached in this
        /// class.
        /// </summary>
        private static CyBootLoaderHostSettings BootLoaderHostSettings
        {
            get
            {
                return CyApp.AquireSettings<CyBootLoaderHostSettings>();
            }
        }

        /// <summary>
        /// Runs a Windows Forms message loop so the bootloading work starts from the form's Load
        /// event and the process stays alive until Application.Exit is called from the completion
        /// or error path.
        /// </summary>
        public CyBootLoaderHostCmdline(string[] args)
        {
            m_hwMgr = CyTransportPlugin.GetAppPlugin().TransportManager;

            //Gets a handle for no items free running forms
            Form window = new Form();
            window.Load += delegate(object sender, EventArgs e)
            {
                //Starts the bootloading process once the form is loaded
                StartBootloadingProcess(args);
            };
            
            // Blocks until Application.Exit; the form is disposed only after the loop ends.
            Application.Run(window);
            window.Dispose();
        }

        /// <summary>
        /// Steps run in order and each runs only while err is still ok: parse, apply general
        /// arguments (creates m_handler), apply port configs (needs m_handler), then build the
        /// controller and run the action. On any error the message is logged and the message loop
        /// ends.
        /// </summary>
        private void StartBootloadingProcess(string[] args)
        {

            CyBootloadAction action;
            Dictionary<String, string> generalArguments, portConfigArgs;
            CyErr err;
            err = ParseCmdlineArgs(args, out action, out generalArguments, out portConfigArgs);

            if (err.IsOk)
            {
                err = ApplyGeneralCmdlineArgs(generalArguments);
            }

            if (err.IsOk)
            {
                // Safe to index KEY_SET_PROTOCOL here only because ApplyGeneralCmdlineArgs returns
                // an error when the protocol argument is absent.
                err = ApplyPortConfigsCmdlineArgs(portConfigArgs,
                    generalArguments[KEY_SET_PROTOCOL]);
            }

            CyBootloaderHostController bootloaderHostController = null;
            if (err.IsOk)
            {
                string cyacdFile = generalArguments[KEY_SET_CYACD_FILE];

                // Convert the key if there is one
                byte[] securityKey = null;
                if (generalArguments.ContainsKey(KEY_SET_SECURITY_KEY))
                {
                    CyRsltOrErr<byte[]> conversion =
                        ConvertSecurityKey(generalArguments[KEY_SET_SECURITY_KEY]);
                    // A key that fails conversion replaces err, so the later checks and the action
                    // are skipped.
                    err = conversion.Error;

                    if (err.IsOk)
                    {
                        securityKey = conversion.Value;
                    }

                }

                // 0 is used when no active app is given; a value that was given but does not parse
                // was already rejected by ApplyGeneralCmdlineArgs, which only accepts 1 or 2.
                byte activeApp = 0;
                if (generalArguments.ContainsKey(KEY_SET_ACTIVE_APP))
                {
                    bool success = Byte.TryParse(generalArguments[KEY_SET_ACTIVE_APP],
                        out activeApp);

                    if (!success)
                    {
                        activeApp = 0;
                    }

                }

                // The completion delegate ends the message loop, so the process exits once the
                // worker thread reports it is finished.
                bootloaderHostController = new CyBootloaderHostController(m_handler, cyacdFile, securityKey,
                    activeApp, LogEvent, delegate()
                    {
                        Application.Exit();
                    },
                    delegate(int percent)
                    {
                        LogEvent(percent.ToString() + "% complete");
                    });

                // If bootloader_host.exe was correctly created these validations do not need to be done
                if (err.IsOk)
                {
                    // Unlike the extension check during parsing, this also requires the file to
                    // exist.
                    err = CyBootloaderHostController.ValidateCyacdFile(cyacdFile);
                }

                if (err.IsOk)
                {
                    err = CyBootloaderHostController.ValidateScrtKey(securityKey);
                }
            }

            if (err.IsOk)
            {
                // Returns right away; the work runs on a worker thread and Application.Exit is
                // called when it finishes.
                bootloaderHostController.ExecuteOperation(action);
            }
            else
            {
                LogEvent(err.Message);

                Application.Exit();
            }            
        }

        /// <summary>
        /// Parses through the set of command line arguments and puts all the arguments needed to set up bootloader_host.exe in generalArguments and
        /// all the argugments that need to be set in each protocol in portConfigArgs
        /// </summary>
        /// <param name="args"></param>
        /// <param name="action"></param>
        /// <param name="generalArguments"></param>
        /// <param name="portConfigArgs"></param>
        /// <returns></returns>
        private CyErr ParseCmdlineArgs(String[] args, 
            out CyBootloadAction action,
            out Dictionary<String, string> generalArguments,
            out Dictionary<String, string> portConfigArgs)
        {
            CyErr err = CyErr.Ok;

            // Defaults to PROGRAM, but parsing still fails unless exactly one action key appears.
            action = CyBootloadAction.PROGRAM;
            generalArguments = new Dictionary<string, string>();
            portConfigArgs = new Dictionary<string, string>();

            int actions = 0;
            // Unknown tokens are skipped silently by the default case. A repeated key with a value
            // fails with the error of AddCmdlineArgument; a repeated action key increments actions
            // and fails the exactly-one check.
            for (int i = 0; i < args.Length && err.IsOk; i++)
            {
                switch (args[i])
                {
                    case KEY_PROGRAM:
                        action = CyBootloadAction.PROGRAM;
                        actions = actions + 1;
                        AddCmdlineArgument(generalArguments, args[i], null);
                        break;
                    case KEY_ERASE:
                        action = CyBootloadAction.ERASE;
                        actions = actions + 1;
                        AddCmdlineArgument(generalArguments, args[i], null);
                        break;
                    case KEY_VERIFY:
                        action = CyBootloadAction.VERIFY;
                        actions = actions + 1;
                        AddCmdlineArgument(generalArguments, args[i], null);
                        break;
                    case KEY_GET_PORTS:
                        AddCmdlineArgument(generalArguments, args[i], null);
                        break;
                    // Additional argument needed, add both key and value to generalArguments
                    case KEY_SET_CYACD_FILE: 
                    case KEY_SET_PORT:
                    case KEY_SET_PROTOCOL:
                    case KEY_SET_SECURITY_KEY:
                    case KEY_SET_ACTIVE_APP:
                        // The token after the key is taken as its value even when it looks like
                        // another key, e.g. "-setPort -program" sets the port to "-program".
                        if ((i + 1) < args.Length)
                        {
                            err = AddCmdlineArgument(generalArguments, args[i], args[i + 1]);
                            i = i + 1;
                        }
                        else
                        {
                            err = new CyErr("Expected more command line arguments");
                        }
                        break;
                    // KEY_SET_PORT_CONFIG has an extra argument for the port setting
                    case KEY_SET_PORT_CONFIG:
                        // Expects "-setPortConfig <name> <value>"; the name becomes the key in
                        // portConfigArgs and the "-setPortConfig" token itself is not stored.
                        if ((i + 2) < args.Length)
                        {
                            err = AddCmdlineArgument(portConfigArgs, args[i + 1], args[i + 2]);
                            i = i + 2;
                        }
                        else
                        {
                            err = new CyErr("Expected more command line arguments");
                        }
                        break;
                    default:
                        continue;
                }
            }


            // An earlier parse error stops the loop before every action is counted, so it stands.
            if (err.IsOk && actions != 1)
            {
                err = new CyErr("Expected exactly one action (-program, -erase, -verify)");
            }
            return err;
        }

        /// <summary>
        /// Helper function to make sure there are no duplicate keys and value is not null or empty
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private CyErr AddCmdlineArgument(Dictionary<String, string> dict, string key, string value)
        {
            CyErr err = CyErr.Ok;
            // Returns an error instead of throwing; a null value is allowed, which is how
            // flag-only keys such as -program are stored.
            if (String.IsNullOrEmpty(key))
            {
                err = new CyErr("Command line argument is null or empty");
            }
            else if (dict.ContainsKey(key))
            {
                err = new CyErr(String.Format(
                    "Command line argument {0} has already been added", key));
            }
            else
            {
                dict.Add(key, value);
            }

            return err;
        }

        /// <summary>
        /// Applys the general setup arguments from bootloader_host.exe
        /// </summary>
        /// <param name="generalArgs">dictionary containing bootloader_host.exe general setup information needed</param>
        /// <returns>return indicating whether parsing the arguments was successful</returns>
        private CyErr ApplyGeneralCmdlineArgs(Dictionary<String, string> generalArgs)
        {
            CyErr err = CyErr.Ok;
            ICyTransportChannel channel = null;
            CyAutoDbgProtocol? protocol = null;

            // Check if user would like all the ports that are connected
            if (generalArgs.ContainsKey(KEY_GET_PORTS))
            {
                StringBuilder ports = new StringBuilder("List of found ports :" + Environment.NewLine);
                foreach (ICyTransportChannel c in GetChannels())
                {
                    ports.Append(c.Name);
                    ports.Append(Environment.NewLine);
                }
                LogEvent(ports.ToString());
            }

            // Check for correct .cyacd file
            if (generalArgs.ContainsKey(KEY_SET_CYACD_FILE))
            {
                String cyacdFilePath = generalArgs[KEY_SET_CYACD_FILE];

                // This extension comparison is case-sensitive, so ".CYACD" is rejected here even
                // though ValidateCyacdFile accepts it.
                if (String.IsNullOrEmpty(cyacdFilePath) ||
                    Path.GetExtension(cyacdFilePath) != ".cyacd")
                {
                    err = new CyErr("Invalid cyacd File");
                }
            }
            else
            {
                err = new CyErr("No command line argument to set cyacd file");
            }

            // Check if application number is valid
            if(generalArgs.ContainsKey(KEY_SET_ACTIVE_APP))
            {
                byte num;
                if(!Byte.TryParse(generalArgs[KEY_SET_ACTIVE_APP], out num) || (num != 1 && num != 2))
                {
                    err = new CyErr(String.Format("Invalid app number: {0}. Value must be either 1 or 2.",
                        generalArgs[KEY_SET_ACTIVE_APP]));
                
                }
            }
            

            // Check for correct channel
            if (err.IsOk)
            {
                if (generalArgs.ContainsKey(KEY_SET_PORT))
                {
                    String channelName = generalArgs[KEY_SET_PORT];
                    bool used = false;
                    // Names are matched case-insensitively; the first match is used, and any
                    // further match with the same name is reported as a duplicate.
                    foreach (ICyTransportChannel c in GetChannels())
                    {
                        if (String.Equals(c.Name, channelName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!used)
                            {
                                channel = c;
                                used = true;
                            }
                            else
                            {
                                err = new CyErr(String.Format("Duplicates of channel: {0} found",
                                    channelName));
                            }
                        }
                    }

                    // A duplicate error stands: the channel is then not acquired.
                    if (used && err.IsOk)
                    {
                        err = channel.AcquireChannel();
                    }
                    else if (!used)
                    {
                        err = new CyErr(String.Format("Channel: {0} not found",
                            channelName));
                    }
                }
                else
                {
                    err = new CyErr("No command line argument to set channel");
                }
            }

            // Check for correct protocol value
            if (err.IsOk)
            {
                if (generalArgs.ContainsKey(KEY_SET_PROTOCOL))
                {
                    String protocolString = generalArgs[KEY_SET_PROTOCOL];

                    CyAutoDbgProtocol autodbgProtocol;
                    // Enum.TryParse also accepts numeric strings, so the SUPPORTED_PROTOCOLS check
                    // is what limits the result to the bootloader protocols.
                    if (Enum.TryParse<CyAutoDbgProtocol>(protocolString,
                        out autodbgProtocol) && 
                        CyBootloaderHostController.SUPPORTED_PROTOCOLS.Contains(autodbgProtocol))
                    {
                        protocol = autodbgProtocol;
                    }
                    else
                    {
                        err = new CyErr(String.Format("{0} is not a valid protocol",
                            protocolString));
                    }
                }
                else
                {
                    err = new CyErr("No command line argument to set protocol");
                }
            }

            // Create a handler using the channels of the port and the protocol
            if (err.IsOk)
            {
                // An I2C transport handler is wrapped before use
                m_handler = new CyPort(channel, protocol.Value).CreateTransportHandler(CyApp.AquireSettings<CyBootLoaderHostSettings>());

                // The type check must run on the unwrapped handler, before it is replaced by the
                // wrapper.
                if (m_handler is CyI2cTransportHandler)
                {
                    m_handler = new CyI2cTransportWrapper(m_handler as CyI2cTransportHandler);
                }
            }

            return err;
        }

        /// <summary>
        /// Applies all the port configurations sent using the command line
        /// </summary>
        /// <param name="portConfigArgs"></param>
        private CyErr ApplyPortConfigsCmdlineArgs(Dictionary<String, string> portConfigArgs, string protocol)
        {
            CyErr err = CyErr.Ok;
            // Parameters are applied one at a time and stop at the first failure; the ones already
            // set stay set.
            foreach (KeyValuePair<String, string> kvp in portConfigArgs)
            {
                err = m_handler.SetParameter(protocol, kvp.Key, kvp.Value);

                if (err.IsNotOk)
                {
                    break;
                }
            }

            return err;
        }

        /// <summary>
        /// Converts the security key sent using the key in the bootloader file to the security key. 
        /// The key in the bootloader file is stored as a ulong where as the key used is stored as 
        /// a byte array
        /// </summary>
        /// <param name="key">key in the bootloader file</param>
        /// <returns>a CyRsltOrErr holding the security key, or an error message 
        /// if the conversion failed</returns>
        private static CyRsltOrErr<byte[]> ConvertSecurityKey(String key)
        {
            // Packs the number big-endian into 6 bytes. For example 0x010203040506 gives
            // {01,02,03,04,05,06}. Anything left after 48 bits means the value is too big for the
            // key.
            CyErr err = CyErr.Ok;
            byte[] securityKey = null;
            ulong keyNum;
            bool success = CyBasic.ParseUnsignedLongStrict(key, out keyNum);

            if (success)
            {
                securityKey = new byte[CyBootloaderHostController.SECURITY_KEY_LENGTH];

                for (int i = securityKey.Length - 1; i >= 0; i--)
                {
                    securityKey[i] = (byte)(keyNum);
                    keyNum = keyNum >> 8;
                }

                // For example 2^48 leaves 1 after six shifts and is rejected.
                if (keyNum != 0)
                {
                    err = new CyErr("Invalid security key");
                }
            }
            else
            {
                err = new CyErr("Invalid security key");
            }

            if (err.IsOk)
            {
                return new CyRsltOrErr<byte[]>(securityKey);
            }
            
            return new CyRsltOrErr<byte[]>(err);
        }

        // Gets list of channels from the transport manager
        private List<ICyTransportChannel> GetChannels()
        {
            // Gathers the channels from all channel managers into one flat list, in manager order.
            List<ICyTransportChannel> channels = new List<ICyTransportChannel>();

            foreach (ICyChannelMgr mgr in m_hwMgr.ChannelManagers)
            {
                foreach (ICyTransportChannel channel in mgr.Channels)
                {
                    channels.Add(channel);
                }
            }
            return channels;
        }

        /// <summary>
        /// method to output progress to cmdline 
        /// </summary>
        /// <param name="message"></param>
        private void LogEvent(String message)
        {
            // The time is on a 12-hour clock with AM/PM, and there is no date.
            string now = DateTime.Now.ToString("hh:mm:ss tt - ");
            string line = now + message;

            Console.Out.WriteLine(line);
        }

    }
}
