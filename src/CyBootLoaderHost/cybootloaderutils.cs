using System.Runtime.InteropServices;
using System;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    // Class provides integration with the shared CyBootloaderUtils DLL which
    // supports PC-only integration with .cyacd BTLDR data files and CyBootloader
    // communications protocol. 
    public class CyBootLoaderUtils
    {
        // BTLDR Utils DLL.
        private const string BOOTLOADER_UTILS = "cybootloaderutils.dll";

        // Structure to hold the function pointers to functions that will provide platform/transport
        // specific communications to pass down into the C++ CyBootloaderHost DLL.
        // 
        // Each function must match EXACTLY to its pointer in the structure.  If they do not match
        // then you will see a run-time exception in the C++ CyBootloaderHost DLL.
        //
        // NOTE that the .NET platform uses the attribute CallingConvention.Cdecl
        // and the C++, C, MSP430, PSoC 3, PSoC 4 projects use __cdecl as the 
        // calling convention.
        //
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CyBtldr_CommunicationsData
        {
            // Function to open communications with the device.  This function
            // should block until the connection is open and return a 
            // CYRET_SUCCESS for success and CYRET_ABORT if communications are
            // not available.
            // 
            // Note that the transport method may not support single-byte
            // reads and writes (I2C) therefore all communications functions
            // are byte-stream based and the transport function must determine
            // how to split up communications packets
            // 
            // The Blocking nature of this function is used for USB, for example, so that the
            // USB connection restrictions (process auto panel, CyManager, Windows 
            // driver service, etc.) can be managed by the user.
            public OpenConnection OpenConnection;

            // Function to close communications with the device.  This function
            // should block until complete and is not allowed to return errors.
            // In the event that closing fails, the host transport dll should
            // return success and close the connection internally.  We don't
            // anticipate any problems with closing communication protocols
            // since we only READ or WRITE packets and never leave a packet
            // open.
            public CloseConnection CloseConnection;

            // Function to read a byte-stream of data over the communications 
            // medium.  This function will return a CYRET_SUCCESS if the full
            // extentof the requested packet size was successfully read and will
            // return an error code if it fails.
            public ReadData ReadData;

            // Function to write a byte-stream of data over the communications
            // medium.  This function will return a CYRET_SUCCESS if the full
            // extent of the requested packet is sent and will return an error
            // code otherwise.  
            public WriteData WriteData;

            // This is the maximum transfer size for the communication
            // mechanism.  It is passed to the BootloaderHost DLL so that the
            // DLL can avoid breaking packets up into pieces > MaxTransferSize.
            // For the USB mechanism this is the maximum bulk transfer size and
            // it's OK for I2C transfers to be set to 1.  The CyComponentLibrary
            // can determine the maximum size automatically and shouldn't need
            // to check with the host app. 
            public uint MaxTransferSize;
        };

        // This function is for notifying the host application of the progress
        // since programming and verifying can take a while.  arrayID is the
        // flash array ID that we are currently programming and rowNum is the
        // latest row number that was programmed and/or verified.
        // 
        // NOTE: This function may also be called at the end of an array to reset
        // percentage calculations or progress indicators.
        // 
        // To register this function, pass it into CyBtldr_Program or CyBtldr_Verify
        // as the last argument.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CyBtldr_ProgressUpdate(byte arrayID, UInt16 rowNum);

        // BTLDR Host return codes.  
        public enum ReturnCodes
        {
            /// <summary>
            /// Codes returned by the native CyBtldr_Program, CyBtldr_Erase and CyBtldr_Verify
            /// calls. 0 is the only success value.
            /// </summary>
            CYRET_SUCCESS = 0,     // Success
            CYRET_ERR_FILE,        // Error in file
            CYRET_ERR_EOF,         // Unexpected end of file
            CYRET_ERR_LENGTH,      // Error in protocol, unexpected length
            CYRET_ERR_DATA,        // Error in protocol, wrong data
            CYRET_ERR_CMD,         // Bootloader command unsupported
            CYRET_ERR_DEVICE,      // Unknown version or device ID and silicon rev combo mismatch
            CYRET_ERR_VERSION,     // Unsupported bootloader version
            CYRET_ERR_CHECKSUM,    // Checksum comparison failed
            CYRET_ERR_ARRAY,       // Array ID unknown
            CYRET_ERR_ROW,         // Flash array, row out of bounds
            CYRET_ERR_BTLDR,       // Bootloader returned bootload error
            CYRET_ERR_ACTIVE,      // Bootloader hasn't been started
            /// <summary>
            /// The members above take implicit values 1 to 12 from their order, and these must
            /// match the codes the native DLL returns. Inserting or reordering a member shifts
            /// every later value. 15 is set explicitly, so 13 and 14 have no member and fall to the
            /// default branch.
            /// </summary>
            CYRET_ERR_UNKNOWN = 15, // Unknown error in returned communcation
            /// <summary>
            /// 255 is outside the range of the plain codes and sets neither mask bit, so it has its
            /// own case below.
            /// </summary>
            CYRET_ABORT = 255,     // Operation Aborted

            // Use these codes in combination with the above codes as needed.  
            // For exampe, if CyBtldr_Program is waiting to go back into bootloader but the device
            // is not waking up, the user wants to abort then we'll return 
            // (CYRET_ERR_ACTIVE + CYRET_ABORT) to distinguish between a standard bootloader
            // error and a timeout aborting waiting for an active device.
            CYRET_ERR_COMM_MASK = 0x2000,     // Communication error
            /// <summary>
            /// The masks sit far above the plain codes, so a low code can be ORed in and recovered.
            /// For example, 0x2000 | 3 = 0x2003 means a communications read failure.
            /// </summary>
            CYRET_ERR_BTLDR_MASK = 0x4000,     // Bootloader error
        };


        // Below enums are bootloader commands and status messages.  To convert a 
        // bootloader command/returnval to the corresponding error code, simply
        // shift left by 8 bits.  This isn't an exact match all the time but in
        // for most error conditions. Status code 1100 - 1F00 have no specific
        // error codes since they involve wrong version, bad app, row out of
        // range, etc.
        public enum StatusCodes
        {
            /// <summary>
            /// These are raw one-byte statuses reported by the device. They reach GetErrorMessage
            /// only in the low bits of a value carrying CYRET_ERR_BTLDR_MASK, so their numbers must
            /// stay as the device sends them.
            /// </summary>
            SUCCESS = 0x00,   /* Success                       */
            ERR_KEY = 0x01,   /* Key is wrong                  */
            ERR_VERIFY = 0x02,   /* Verification error            */
            ERR_LENGTH = 0x03,   /* Length not correct for packet */
            ERR_DATA = 0x04,   /* Data is wrong                 */
            ERR_CMD = 0x05,   /* Unsupported command           */
            ERR_DEVICE = 0x06,   /* ID does not match bootloader  */
            ERR_VERSION = 0x07,   /* Unsupported bootloader version*/
            ERR_CHECKSUM = 0x08,   /* Checksum comparison failed    */
            ERR_ARRAY = 0x09,   /* Array not valid               */
            ERR_ROW = 0x0A,   /* Row number not valid for array*/
            ERR_PROTECT = 0x0B,   /* Row is write protected        */
            ERR_APP = 0x0C,   /* App is not valid              */
            ERR_ACTIVE = 0x0D,   /* App is already active         */
            /// <summary>
            /// 0x0E has no member, so it falls to the default text along with any larger value.
            /// </summary>
            ERR_UNKNOWN = 0x0F    /* Unknown                       */
        };


        // Function to open communications with the device.  This function
        // should block until the connection is open and return a 
        // CYRET_SUCCESS for success and CYRET_ABORT if communications are
        // not available.
        // 
        // Note that the transport method may not support single-byte
        // reads and writes (I2C) therefore all communications functions
        // are byte-stream based and the transport function must determine
        // how to split up communications packets
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OpenConnection();


        // Function to close communications with the device.  This function
        // should block until complete and is not allowed to return errors.
        // In the event that closing fails, the host transport dll should
        // return success and close the connection internally.  We don't
        // anticipate any problems with closing communication protocols
        // since we only READ or WRITE packets and never leave a packet
        // open.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CloseConnection();

        // Function to read a byte-stream of data over the communications 
        // medium.  This function will return a CYRET_SUCCESS if the full
        // extentof the requested packet size was successfully read and will
        // return an error code if it fails.  
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ReadData(IntPtr buffer, Int32 size);

        // Function to write a byte-stream of data over the communications
        // medium.  This function will return a CYRET_SUCCESS if the full
        // extent of the requested packet is sent and will return an error
        // code otherwise.  
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int WriteData(IntPtr buffer, Int32 size);



        // Method to upload a file.  This method will take a string filename
        // which is assumed to be a .CYACD BTLDR data file, an array of 
        // optional key values, an App ID if specified, communcications functions
        // and a progress function.
        //
        // Requirements:
        //      filename - must be a valid filename of a .CYACD data record
        //      key      - the security key for the device/application combo
        //        *NOTE* The key value can come from a platform specific API
        //
        //      appID    - which App ID to upload to.  Each .CYACD file may
        //                 have more than one App ID/Version combo and the
        //                 BTLDR Host will only program one App ID/Version
        //                 at a time.
        //
        //      comm     - Set of communication functions and max transfer size
        //                 This permits platform-specific communications to
        //                 take place using host serial functions, built in
        //                 USB functions, or other communications transports.
        //
        //      update   - The method to call to notify the host of progress.
        // 
        [DllImport(BOOTLOADER_UTILS, EntryPoint = "CyBtldr_Program",
            CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Ansi, BestFitMapping=false, ThrowOnUnmappableChar=true )]       
        public static extern Int32 CyBtldr_Program([MarshalAs(UnmanagedType.LPStr)] string file, [MarshalAs(UnmanagedType.LPArray)] byte[] key, byte appId, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);


        // Method to erase all flash on the device.  This will erase ALL Flash
        // in the device - not just the area where an uploaded application
        // resides.  See CyBtldr_Program for a description of each of the 
        // parameters.
        [DllImport(BOOTLOADER_UTILS, EntryPoint = "CyBtldr_Erase",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)] 
        public static extern Int32 CyBtldr_Erase([MarshalAs(UnmanagedType.LPStr)] string file, [MarshalAs(UnmanagedType.LPArray)] byte[] key, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);



        // Method to verify a file and check its flash checksum to ensure that
        // an application was correctly uploaded.  This method would normally
        // be used outside of factory programming or when upgrading a device.
        // Since CyBtldr_Program automatically verifies a device this method
        // may not be required.  
        //
        // See CyBtldr_Program for a description of each of the parameters.
        //
        // NOTE that CyBtldr_Verify will check flash checksums against the .CYACD
        // contents only and will not look for new files that might be present
        // between the current application's flash area and the end of the
        // flash area.
        [DllImport(BOOTLOADER_UTILS, EntryPoint = "CyBtldr_Verify",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]       
        public static extern Int32 CyBtldr_Verify([MarshalAs(UnmanagedType.LPStr)] string file, [MarshalAs(UnmanagedType.LPArray)] byte[] key, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);

        // Function that is used to abort the current programming operation.
        // This function may be used when performing actions where it is
        // not known if an application/bootloader is present or if the
        // device is in lockdown.
        [DllImport(BOOTLOADER_UTILS, EntryPoint = "CyBtldr_Abort")]
        public static extern Int32 CyBtldr_Abort();



        // Method to retrieve the error message associated with a particular error
        // code.  This is useful for displaying textual information on the
        // screen to a user for status updates.
        // 
        // This method can be used to convert any return code into an error message.
        // This method will return the appropriate text for all compound errors.
        public static string GetErrorMessage(Int32 error)
        {
            // Every branch assigns a message, so this initial value is never returned.
            String message = string.Empty;

            // The cast never fails. Any value without a named member, including every compound
            // code carrying a mask bit, lands in the default branch below.
            switch ((ReturnCodes)error)
            {
                case ReturnCodes.CYRET_SUCCESS:
                    message = Properties.Resources.CYRET_SUCCESS;
                    break;
                case ReturnCodes.CYRET_ERR_FILE:
                    message = Properties.Resources.CYRET_ERR_FILE;
                    break;
                case ReturnCodes.CYRET_ERR_EOF:
                    message = Properties.Resources.CYRET_ERR_EOF;
                    break;
                case ReturnCodes.CYRET_ERR_LENGTH:
                    message = Properties.Resources.CYRET_ERR_LENGTH;
                    break;
                case ReturnCodes.CYRET_ERR_DATA:
                    message = Properties.Resources.CYRET_ERR_DATA;
                    break;
                case ReturnCodes.CYRET_ERR_CMD:
                    message = Properties.Resources.CYRET_ERR_CMD;
                    break;
                case ReturnCodes.CYRET_ERR_DEVICE:
                    message = Properties.Resources.CYRET_ERR_DEVICE;
                    break;
                case ReturnCodes.CYRET_ERR_VERSION:
                    message = Properties.Resources.CYRET_ERR_VERSION;
                    break;
                case ReturnCodes.CYRET_ERR_CHECKSUM:
                    message = Properties.Resources.CYRET_ERR_CHECKSUM;
                    break;
                case ReturnCodes.CYRET_ERR_ARRAY:
                    message = Properties.Resources.CYRET_ERR_ARRAY;
                    break;
                case ReturnCodes.CYRET_ERR_ROW:
                    message = Properties.Resources.CYRET_ERR_ROW;
                    break;
                case ReturnCodes.CYRET_ERR_BTLDR:
                    message = Properties.Resources.CYRET_ERR_BTLDR;
                    break;
                case ReturnCodes.CYRET_ERR_ACTIVE:
                    message = Properties.Resources.CYRET_ERR_ACTIVE;
                    break;
                case ReturnCodes.CYRET_ABORT:
                    message = Properties.Resources.CYRET_ABORT;
                    break;

                // CYRET_ERR_UNKNOWN shares the default path. A plain 15 sets neither mask bit, so
                // it ends up in the unknown message with the number 15.
                case ReturnCodes.CYRET_ERR_UNKNOWN:
                default:
                   
                    //Check for compound error messages (communications, etc.)
                    if ((error & (Int32)ReturnCodes.CYRET_ERR_COMM_MASK) == (Int32)ReturnCodes.CYRET_ERR_COMM_MASK)
                    {
                        // If the communications error field is set (0x2000) then we know that this is
                        // a communication mechanism error.  We should be able to retrieve the 
                        // communications error code by xor'ing with the mask value (0x2000) to get
                        // the error code and then look up the communications error message text.
                        String commError = GetCommErrorMessage(error ^ (Int32)ReturnCodes.CYRET_ERR_COMM_MASK);
                        // The mask bit is known to be set here, so XOR simply clears it. For
                        // example, 0x2003 ^ 0x2000 = 3, which gives the read error text. The comm
                        // branch is tested first, so a value with both bits, such as 0x6003,
                        // leaves 0x4003 for GetCommErrorMessage, which then reports it as unknown.
                        // The resource string needs a {0} placeholder for the inner text, or
                        // String.Format drops it.
                        message = String.Format(Properties.Resources.CYRET_ERR_COMM_MASK, commError);
                    }
                    else
                        // If the Bootloader error field is set (0x4000) then we know that this is
                    // a bootloader status mechanism error.  We should be able to retrieve the 
                        // bootloader status code by xor'ing with the mask value (0x4000) to get
                        // the status code and then look up the status message text.
                        if ((error & (Int32)ReturnCodes.CYRET_ERR_BTLDR_MASK) == (Int32)ReturnCodes.CYRET_ERR_BTLDR_MASK)
                        {
                            // Only reached when the 0x2000 bit is clear. For example, 0x4008 ^
                            // 0x4000 = 8, which maps to ERR_CHECKSUM and the flash checksum text.
                            // The resource string must hold a {0} placeholder.
                            String btldrError = GetStatusErrorMessage(error ^ (Int32)ReturnCodes.CYRET_ERR_BTLDR_MASK);
                            message = String.Format(Properties.Resources.CYRET_ERR_BTLDR_MASK, btldrError);
                        }
                        else
                        {
                            // If we couldn't parse the error returned then indicate that there was
                            // a general, unknown error.
                            message = String.Format(Properties.Resources.CYRET_ERR_UNKNOWN, error);
                        }
                    break;
            }

            // The result is never null as long as each resource string exists, because every path
            // assigns a resource or a formatted string.
            return message;
        }

        // Method to convert a communications error to a string.
        private static String GetCommErrorMessage(Int32 errorCode)
        {
            String message = String.Empty;
            // Communications codes have no enum, so the numbers 1 to 4 here must match what the
            // transport delegates return in the low bits.
            switch (errorCode)
            {
                // Reached when the caller's value was the comm mask alone, such as 0x2000 ^ 0x2000
                // = 0. The success text is then wrapped inside the communications error format.
                case 0:
                    message = Properties.Resources.CYRET_SUCCESS;
                    break;
                case 1:
                    message = Properties.Resources.COMM_ERR_OPEN;
                    break;
                case 2:
                    message = Properties.Resources.COMM_ERR_CLOSE;
                    break;
                case 3:
                    message = Properties.Resources.COMM_ERR_READ;
                    break;
                case 4:
                    message = Properties.Resources.COMM_ERR_WRITE;
                    break;
                default:
                    // Codes above 4, or anything left after XOR with other high bits still set,
                    // come here and are shown in decimal. For example, 0x4003 is shown as 16387.
                    message = String.Format(Properties.Resources.CYRET_ERR_UNKNOWN, errorCode);
                    break;
            }

            return message;
        }

        // Method to convert a status error to a string.
        private static String GetStatusErrorMessage(Int32 statusCode)
        {
            String message = String.Empty;

            // The cast never fails. Values outside 0x00 to 0x0D, including 0x0E, which has no
            // member, reach the default.
            switch ((StatusCodes)statusCode)
            {
                // Reached for a bare 0x4000. As in the comm case, the success text is wrapped
                // inside the bootloader error format.
                case StatusCodes.SUCCESS:
                    message = Properties.Resources.CYRET_SUCCESS;
                    break;
                case StatusCodes.ERR_KEY:
                    message = Properties.Resources.CYRET_ERR_KEY;
                    break;
                case StatusCodes.ERR_VERIFY:
                    message = Properties.Resources.CYRET_ERR_VERIFY;
                    break;
                case StatusCodes.ERR_LENGTH:
                    // Several status codes reuse ERROR_* resources instead of CYRET_* ones.
                    // Changing either set of resource names affects both lookups.
                    message = Properties.Resources.ERROR_PACKET_LENGTH;
                    break;
                case StatusCodes.ERR_DATA:
                    message = Properties.Resources.ERROR_PACKET_DATA;
                    break;
                case StatusCodes.ERR_CMD:
                    message = Properties.Resources.ERROR_COMMAND;
                    break;
                case StatusCodes.ERR_DEVICE:
                    message = Properties.Resources.CYRET_ERR_DEVICE;
                    break;
                case StatusCodes.ERR_VERSION:
                    message = Properties.Resources.CYRET_ERR_VERSION;
                    break;
                case StatusCodes.ERR_CHECKSUM:
                    message = Properties.Resources.ERROR_FLASH_CHECKSUM;
                    break;
                case StatusCodes.ERR_ARRAY:
                    message = Properties.Resources.CYRET_ERR_ARRAY;
                    break;
                case StatusCodes.ERR_ROW:
                    message = Properties.Resources.CYRET_ERR_ROW;
                    break;
                case StatusCodes.ERR_PROTECT:
                    message = Properties.Resources.CYRET_ERR_PROTECT;
                    break;
                case StatusCodes.ERR_APP:
                    message = Properties.Resources.CYRET_ERR_APP;
                    break;
                case StatusCodes.ERR_ACTIVE:
                    message = Properties.Resources.CYRET_ERR_ACTIVE;
                    break;
                case StatusCodes.ERR_UNKNOWN:
                default:
                    // Unlike the comm path, the status code is shown in hex without leading zeros.
                    // For example, 0x0F becomes "0xF" and 0x1A becomes "0x1A".
                    message = String.Format(Properties.Resources.CYRET_ERR_UNKNOWN, "0x" + statusCode.ToString("X"));
                    break;
            }

            return message;
        }
    }
}
