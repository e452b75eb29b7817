using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Diagnostics;

using NorleNo.CyAutomation;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Tools.BootLoaderHost;
using NorleNo.Framework;
using NorleNo.Common.Tools.CyBootLoaderHost.Properties;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// Controller for the Bootloader Host
    /// </summary>
    public class CyBootloaderHostController
    {

        #region constants

        //protocols that are supported
        internal static List<CyAutoDbgProtocol> SUPPORTED_PROTOCOLS =
            new List<CyAutoDbgProtocol>() 
        { 
            CyAutoDbgProtocol.CyBtldrProtocol_FTDI, 
            CyAutoDbgProtocol.CyBtldrProtocol_I2C, 
            CyAutoDbgProtocol.CyBtldrProtocol_SPI, 
            CyAutoDbgProtocol.CyBtldrProtocol_UART, 
            CyAutoDbgProtocol.CyBtldrProtocol_USBFS
        };

        // Security key must be 6 bytes
        internal const int SECURITY_KEY_LENGTH = 6;

        #endregion

        #region fields

        //Stopwatch to know the time of operation
        private Stopwatch m_watch;
        // Delegate called when logging event to host
        private readonly Action<String> m_logEvent;

        // Delegate called on progress update of bootloading
        private readonly Action<int> m_progressUpdate;
        /// <summary>
        /// Percent added per row written, equal to 100 divided by the number of data rows in the
        /// file.
        /// </summary>
        private double m_progressBarStepSize;
        private double m_progressBarProgress;

        // Delegate called when operation is finished
        private readonly Action m_actionComplete;
        
        // Handler
        private ICyTransportHandler m_transportHandler;
        // Cyacd file name
        private string m_cyacdFile;
        // Security Key
        private byte[] m_securityKey;
        // Application number
        private byte m_activeApp;

        #endregion

        #region constructor/destructor

        public CyBootloaderHostController(ICyTransportHandler transportHandler, String cyacdFile, byte[] securityKey,
            byte activeApp, Action<String> writeToLog, Action actionComplete, Action<int> progressUpdate)
        {
            m_transportHandler = transportHandler;
            m_cyacdFile = cyacdFile;
            m_securityKey = securityKey;
            m_logEvent = writeToLog;
            m_actionComplete = actionComplete;
            m_progressUpdate = progressUpdate;
            m_activeApp = activeApp;
        }

        /// <summary>
        /// For the older main window, which hands the port and file to Execute; no security key,
        /// active application unchanged, log messages dropped.
        /// </summary>
        public CyBootloaderHostController()
            : this(null, null, null, 0, message => { }, null, null)
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// Execute the specified action in the host
        /// </summary>
        /// <param name="action"></param>
        public void ExecuteOperation(CyBootloadAction action)
        {
            string actionName = action.ToString().ToLowerInvariant();

            // Timing covers reading the file, saving the settings and the whole worker run.
            m_watch = Stopwatch.StartNew();
            m_logEvent(String.Format(Resources.EventStarted, actionName));

            // Open the cyacd file to find the total number of rows and thus the step size of the progress bar
            // Must be opened here because file cannot be opened in CyBootLoaderUtils
            int totalRows;
            try
            {
                // First row is a header row, do not include it
                totalRows = File.ReadAllLines(m_cyacdFile).Length - 1;
                // For example 200 data rows gives a step of 0.5%.
                m_progressBarStepSize = 100.0 / totalRows;
                m_progressBarProgress = 0;
                
            }
            catch (Exception ex)
            {
                // Any read failure is reported as a missing file. m_actionComplete is called before
                // returning so that the host unlocks or exits.
                m_logEvent(String.Format(Resources.InvalidFileDoesNotExist, m_cyacdFile));
                m_logEvent(ex.Message);
                m_actionComplete();
                return;
            }

            // Save the settings before communicating with the hardware
            if (m_transportHandler.Options != null)
            {
                m_transportHandler.Options.SaveSettings();
            }

            // Progress update delegate
            CyBootLoaderUtils.CyBtldr_ProgressUpdate progressUpdate = new CyBootLoaderUtils.CyBtldr_ProgressUpdate((byte arrayID, ushort rowNum) =>
                {
                     // Runs on the worker thread. The values are rounded half up, e.g. 0.5 + 0.5
                     // shows as 1%.
                     m_progressBarProgress += m_progressBarStepSize;
                    m_progressUpdate((int)(m_progressBarProgress + 0.5));
                    return;
                });

            // Finished delegate
            Action<int> actionFinished = new Action<int>((int err) =>
            {
                String returnMessage = (err == 0)
                   ? String.Format(Resources.EventFinished, actionName)
                      : CyBootLoaderUtils.GetErrorMessage(err);

                m_logEvent(returnMessage);

                m_watch.Stop();
                returnMessage = (err == 0)
                   ? String.Format(Resources.ActionSucceededTime, actionName, m_watch.ElapsedMilliseconds)
                   : String.Format(Resources.ActionFailedTime, actionName, m_watch.ElapsedMilliseconds);
                m_logEvent(returnMessage);

                // Called on the worker thread, so callers must handle any switch back to the UI
                // thread themselves.
                m_actionComplete();
            });

            StartWorker(action, progressUpdate, actionFinished);
        }

        /// <summary>
        /// Runs the action on the given port and file in the worker; the caller shows the status,
        /// tracks the progress and has saved the port options. finished gets the error code and
        /// actionName.
        /// </summary>
        public void Execute(CyBootloadAction action, string status, string actionName,
            ICyTransportHandler transportHandler, string cyacdFile,
            CyBootLoaderUtils.CyBtldr_ProgressUpdate progressUpdate, Action<int, string> finished)
        {
            m_transportHandler = transportHandler;
            m_cyacdFile = cyacdFile;
            StartWorker(action, progressUpdate, (int err) => finished(err, actionName));
        }

        /// <summary>
        /// Starts the worker thread that runs the action on m_transportHandler and m_cyacdFile
        /// </summary>
        private void StartWorker(CyBootloadAction action,
            CyBootLoaderUtils.CyBtldr_ProgressUpdate progressUpdate, Action<int> actionFinished)
        {
            // CommData transport communications struct
            CyTransportWrapper transportWrapper = new CyTransportWrapper(m_transportHandler,
                m_logEvent);
            CyBootLoaderUtils.CyBtldr_CommunicationsData commData = new CyBootLoaderUtils.CyBtldr_CommunicationsData
                {
                    OpenConnection = transportWrapper.OpenConnection,
                    CloseConnection = transportWrapper.CloseConnection,
                    ReadData = transportWrapper.ReadData,
                    WriteData = transportWrapper.WriteData,
                    MaxTransferSize = transportWrapper.MaxTransferSize
                };


            // Used to send variables needed to the thread that will execute action
            CyBootloaderHostData data = new CyBootloaderHostData
            {
                CommData = commData,
                Action = action,
                FilePath = m_cyacdFile,
                ProgressUpdate = progressUpdate,
                ActionFinished = actionFinished,
                SecurityKey = m_securityKey,
                ApplicationNumber = m_activeApp
            };
            // The worker runs with invariant culture, so numbers and text formatting there do not
            // depend on the user's locale.
            Thread workerThread = CyBasic.CreateThreadWithInvariantCulture(ThreadExecute);
            workerThread.Name = "Action Thread";
            workerThread.Start(data);
        }

        /// <summary>
        /// Thread function that performs the bootloading action on the hardware
        /// </summary>
        /// <param name="data">CyBootloader data containing all variables needed
        /// to execute bootloader action</param>
        private void ThreadExecute(object data)
        {
            int err = 0;
            CyBootloaderHostData bootloaderData = (CyBootloaderHostData)data;

            // Execute the action specified
            switch (bootloaderData.Action)
            {
                case CyBootloadAction.PROGRAM:
                    {
                        // CommData is passed by ref, so changes the utils make are written back
                        // into the data object.
                        err = CyBootLoaderUtils.CyBtldr_Program(bootloaderData.FilePath, bootloaderData.SecurityKey, 
                            bootloaderData.ApplicationNumber, ref bootloaderData.CommData, bootloaderData.ProgressUpdate);
                        break;
                    }
                case CyBootloadAction.ERASE:
                    {
                        // Erase and verify do not receive the active application number.
                        err = CyBootLoaderUtils.CyBtldr_Erase(bootloaderData.FilePath, bootloaderData.SecurityKey,
                            ref bootloaderData.CommData, bootloaderData.ProgressUpdate);
                        break;
                    }
                case CyBootloadAction.VERIFY:
                    {
                        err = CyBootLoaderUtils.CyBtldr_Verify(bootloaderData.FilePath, bootloaderData.SecurityKey,
                            ref bootloaderData.CommData, bootloaderData.ProgressUpdate);
                        break;
                    }
                // For an unknown action, err stays 0, so the finish callback reports success.
                default:
                    break;
            }

            // Notify that operation is complete
            if (bootloaderData.ActionFinished != null)
            {
                bootloaderData.ActionFinished(err);
            }
        }

        /// <summary>
        /// Check that all settings are valid
        /// </summary>
        /// <returns></returns>
        internal CyErr ValidateSettings()
        {
            // Every check runs, so all failures are reported together rather than only the first.
            CyErr result;

            var cyacdError = ValidateCyacdFile(m_cyacdFile);
            var scrtError = ValidateScrtKey(m_securityKey);

            CyErr portError;
            // Check that the options are valid
            if (m_transportHandler != null)
            {
                portError = ValidateOptions(m_transportHandler.Options);
            }
            else
            {
                portError = new CyErr(Resources.ErrorTransportOptionConfig);
            }

            // If all PASS then return Ok, else return error
            if (cyacdError.IsOk && scrtError.IsOk && portError.IsOk)
            {
                result = CyErr.Ok;
            }
            else
            {
                result = new CyErr(String.Format(Resources.ErrorMultipleErrors, cyacdError.IsOk 
                    ? String.Empty : Environment.NewLine + cyacdError.Message,
                    scrtError.IsOk ? String.Empty : Environment.NewLine + scrtError.Message,
                    portError.IsOk ? String.Empty : Environment.NewLine + portError.Message));
            }

            return result;
        }

        /// <summary>
        /// Checks if the file path is valid
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        internal static CyErr ValidateCyacdFile(string file)
        {
            var result = CyErr.Ok;
            // The extension check ignores case here.
            if (!File.Exists(file) || Path.GetExtension(file).ToLowerInvariant() != ".cyacd")
            {
                result = new CyErr(Resources.ErrorFile);
            }

            return result;
        }

        /// <summary>
        /// Checks that the key length is Ok
        /// </summary>
        /// <param name="scrtKey"></param>
        /// <returns></returns>
        internal static CyErr ValidateScrtKey(byte[] scrtKey)
        {
            CyErr result = CyErr.Ok;

            // Key can be null if active application is set to 0 in the boot_row
            if (scrtKey != null && scrtKey.Length != SECURITY_KEY_LENGTH)
            {
                result = new CyErr(String.Format(Resources.ErrorSecurityKeyLength, SECURITY_KEY_LENGTH));
            }

            return result;
        }

        /// <summary>
        /// Validate the transport options are correct
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        internal static CyErr ValidateOptions(CyTransportOptions options)
        {
            var result = CyErr.Ok;

            // Null options count as valid.
            if (options != null && !options.ValidSettings)
            {
                result = new CyErr(Resources.ErrorTransportOptionConfig);
            }

            return result;
        }

        /// <summary>
        /// Sets a port config in the host
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public CyErr SetPortConfig(string protocol, string key, string value)
        {
            return m_transportHandler.SetParameter(protocol, key, value);
        }

        /// <summary>
        /// Gets the action for the bootloading process in progressive tense
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static string GetStatusActionName(CyBootloadAction action)
        {
            string actionName;

            switch (action)
            {
                case CyBootloadAction.PROGRAM:
                    actionName = Resources.StatusProgramming;
                    break;
                case CyBootloadAction.VERIFY:
                    actionName = Resources.StatusVerifying;
                    break;
                case CyBootloadAction.ERASE:
                    actionName = Resources.StatusErasing;
                    break;
                // An unknown action gives an empty string, not an error.
                default:
                    {
                        actionName = "";
                    }
                    break;
            }

            return actionName;
        }

        #endregion

        /// <summary>
        /// This class acts as a wrapper for the variables that need to be passed to the thread to 
        /// perform the bootloader operation
        /// </summary>
        private class CyBootloaderHostData
        {
            // CommData for the transport
            public CyBootLoaderUtils.CyBtldr_CommunicationsData CommData;
            // Progress notification delegate
            public CyBootLoaderUtils.CyBtldr_ProgressUpdate ProgressUpdate;
            // Bootloading operation complete delegate
            public Action<int> ActionFinished;

            // Action to be executed (Program, verify, erase)
            public CyBootloadAction Action;
            // Cyacd file
            public String FilePath;
            // Security key
            public byte[] SecurityKey;
            // Application number
            public byte ApplicationNumber;
        }

    }
}
