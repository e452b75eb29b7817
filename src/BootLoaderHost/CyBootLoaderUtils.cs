using Properties = NorleNo.Common.Tools.CyBootLoaderHost.Properties;

namespace NorleNo.Common.Tools.BootLoaderHost
{
    /// <summary>
    /// Turns the int codes returned by the native bootloader calls into localized text from the
    /// resources.
    /// </summary>
    public static class CyBootLoaderUtils
    {
        /// <summary>
        /// Plain codes 0x00 to 0x0C and 0xFF map directly. Any other value is tested for the
        /// link-error flag 0x2000 first and then for the bootloader flag 0x4000, so a value with
        /// both flags set is handled as a link error.
        /// </summary>
        public static string GetErrorMessage(int error)
        {
            string message = string.Empty;
            // Casting any int to the enum is allowed, so undefined values such as 0x0D or 0x2003
            // reach the default branch instead of throwing.
            switch ((ReturnCode)error)
            {
                case ReturnCode.CYRET_SUCCESS:
                    message = Properties.Resources.CYRET_SUCCESS;
                    break;
                case ReturnCode.CYRET_ERR_FILE:
                    message = Properties.Resources.CYRET_ERR_FILE;
                    break;
                case ReturnCode.CYRET_ERR_EOF:
                    message = Properties.Resources.CYRET_ERR_EOF;
                    break;
                case ReturnCode.CYRET_ERR_LENGTH:
                    message = Properties.Resources.CYRET_ERR_LENGTH;
                    break;
                case ReturnCode.CYRET_ERR_DATA:
                    message = Properties.Resources.CYRET_ERR_DATA;
                    break;
                case ReturnCode.CYRET_ERR_CMD:
                    message = Properties.Resources.CYRET_ERR_CMD;
                    break;
                case ReturnCode.CYRET_ERR_DEVICE:
                    message = Properties.Resources.CYRET_ERR_DEVICE;
                    break;
                case ReturnCode.CYRET_ERR_VERSION:
                    message = Properties.Resources.CYRET_ERR_VERSION;
                    break;
                case ReturnCode.CYRET_ERR_CHECKSUM:
                    message = Properties.Resources.CYRET_ERR_CHECKSUM;
                    break;
                case ReturnCode.CYRET_ERR_ARRAY:
                    message = Properties.Resources.CYRET_ERR_ARRAY;
                    break;
                case ReturnCode.CYRET_ERR_ROW:
                    message = Properties.Resources.CYRET_ERR_ROW;
                    break;
                case ReturnCode.CYRET_ERR_BTLDR:
                    message = Properties.Resources.CYRET_ERR_BTLDR;
                    break;
                case ReturnCode.CYRET_ERR_ACTIVE:
                    message = Properties.Resources.CYRET_ERR_ACTIVE;
                    break;
                case ReturnCode.CYRET_ABORT:
                    message = Properties.Resources.CYRET_ABORT;
                    break;
                // CYRET_ERR_UNKNOWN carries no flag bit, so it ends in the last else and is shown
                // as the number 15.
                case ReturnCode.CYRET_ERR_UNKNOWN:
                default:
                    // XOR clears only the flag bit and keeps the low bits. For example, 0x2003
                    // gives 3, which is reported as a read error. Resource strings used with
                    // string.Format must contain a {0} placeholder.
                    if ((error & (int)ReturnCode.CYRET_ERR_COMM_MASK) == (int)ReturnCode.CYRET_ERR_COMM_MASK)
                    {
                        string commMessage = GetCommErrorMessage(error ^ (int)ReturnCode.CYRET_ERR_COMM_MASK);
                        message = string.Format(Properties.Resources.CYRET_ERR_COMM_MASK, commMessage);
                    }
                    else if ((error & (int)ReturnCode.CYRET_ERR_BTLDR_MASK) == (int)ReturnCode.CYRET_ERR_BTLDR_MASK)
                    {
                        // This strips the bootloader flag the same way. For example, 0x4001 gives
                        // status 0x01, the security key message.
                        string statusMessage = GetStatusErrorMessage(error ^ (int)ReturnCode.CYRET_ERR_BTLDR_MASK);
                        message = string.Format(Properties.Resources.CYRET_ERR_BTLDR_MASK, statusMessage);
                    }
                    else
                    {
                        // Unmatched codes are shown in decimal here, unlike the hex form used for
                        // status codes.
                        message = string.Format(Properties.Resources.CYRET_ERR_UNKNOWN, error);
                    }
                    break;
            }
            return message;
        }

        /// <summary>
        /// Takes the sub-code left after the link flag is removed. Codes 0 to 4 have their own
        /// text, and any other value is reported as unknown in decimal.
        /// </summary>
        private static string GetCommErrorMessage(int errorCode)
        {
            string message = string.Empty;
            switch (errorCode)
            {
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
                    message = string.Format(Properties.Resources.CYRET_ERR_UNKNOWN, errorCode);
                    break;
            }
            return message;
        }

        /// <summary>
        /// StatusCode values are numbered differently from ReturnCode above 0x0A. For example, 0x0B
        /// means protected rows here, not bootloader not ready. The two switches must therefore
        /// stay separate.
        /// </summary>
        private static string GetStatusErrorMessage(int statusCode)
        {
            string message = string.Empty;
            switch ((StatusCode)statusCode)
            {
                case StatusCode.SUCCESS:
                    message = Properties.Resources.CYRET_SUCCESS;
                    break;
                case StatusCode.ERR_KEY:
                    message = Properties.Resources.CYRET_ERR_KEY;
                    break;
                case StatusCode.ERR_VERIFY:
                    message = Properties.Resources.CYRET_ERR_VERIFY;
                    break;
                case StatusCode.ERR_LENGTH:
                    message = Properties.Resources.ERROR_PACKET_LENGTH;
                    break;
                case StatusCode.ERR_DATA:
                    message = Properties.Resources.ERROR_PACKET_DATA;
                    break;
                case StatusCode.ERR_CMD:
                    message = Properties.Resources.ERROR_COMMAND;
                    break;
                case StatusCode.ERR_DEVICE:
                    message = Properties.Resources.CYRET_ERR_DEVICE;
                    break;
                case StatusCode.ERR_VERSION:
                    message = Properties.Resources.CYRET_ERR_VERSION;
                    break;
                case StatusCode.ERR_CHECKSUM:
                    message = Properties.Resources.ERROR_FLASH_CHECKSUM;
                    break;
                case StatusCode.ERR_ARRAY:
                    message = Properties.Resources.CYRET_ERR_ARRAY;
                    break;
                case StatusCode.ERR_ROW:
                    message = Properties.Resources.CYRET_ERR_ROW;
                    break;
                case StatusCode.ERR_PROTECT:
                    message = Properties.Resources.CYRET_ERR_PROTECT;
                    break;
                case StatusCode.ERR_APP:
                    message = Properties.Resources.CYRET_ERR_APP;
                    break;
                case StatusCode.ERR_ACTIVE:
                    message = Properties.Resources.CYRET_ERR_ACTIVE;
                    break;
                // ERR_UNDEFINED 0x0E has no case of its own and ends here too; 14 is shown as
                // "0xE".
                case StatusCode.ERR_UNKNOWN:
                default:
                    message = string.Format(Properties.Resources.CYRET_ERR_UNKNOWN, "0x" + statusCode.ToString("X"));
                    break;
            }
            return message;
        }

        /// <summary>
        /// CYRET_ERR_UNKNOWN and the reserved values have no case of their own in GetErrorMessage.
        /// </summary>
        public enum ReturnCode
        {
            /* Bootloader specific return codes:  */
            CYRET_SUCCESS = 0x00,         /* Operation completed successfully */
            CYRET_ERR_FILE = 0x01,        /* An error occurred during file operation or an invalid file was specified */
            CYRET_ERR_EOF = 0x02,         /* The end of the file was reached before the end of the operation */
            CYRET_ERR_LENGTH = 0x03,      /* The amount of data available is outside the expected range */
            CYRET_ERR_DATA = 0x04,        /* The data is not of the proper form */
            CYRET_ERR_CMD = 0x05,         /* The command is not recognized */
            CYRET_ERR_DEVICE = 0x06,      /* The expected device does not match the detected device */
            CYRET_ERR_VERSION = 0x07,     /* The bootloader version detected is not supported */
            CYRET_ERR_CHECKSUM = 0x08,    /* The checksum does not match the expected value */
            CYRET_ERR_ARRAY = 0x09,       /* The flash array is not valid */
            CYRET_ERR_ROW = 0x0A,         /* The flash row is not valid */
            CYRET_ERR_BTLDR = 0x0B,       /* The bootloader is not ready to process data */
            CYRET_ERR_ACTIVE = 0x0C,      /* The active application is not valid and cannot be initalized */
            /* Reserved 0x0D - 0x0E */
            CYRET_ERR_UNKNOWN = 0x0F,
            CYRET_ABORT = 0xFF,           /* The operation was aborted */
            /// <summary>
            /// Both mask values lie above every plain code, so each can be OR'ed with a sub-code
            /// and detected again by a bit test.
            /// </summary>
            CYRET_ERR_COMM_MASK = 0x2000, /* The communications port had an error during the operation, use GetCommStatus for more info */
            CYRET_ERR_BTLDR_MASK = 0x4000 /* The bootloader returned an error flag during the operation, use GetBootloaderStatus for more info */
        }

        public enum StatusCode
        {
            SUCCESS = 0x00,     /* Operation has successfully completed */
            ERR_KEY = 0x01,     /* Supplied security key doesn't match the bootloader security key */
            ERR_VERIFY = 0x02,  /* The active bootloader operation has failed to verify its target memory */
            ERR_LENGTH = 0x03,  /* The provided packet is invalid (packet length, or data length bad) */
            ERR_DATA = 0x04,    /* The provided data is invalid */
            ERR_CMD = 0x05,     /* An Invalid command was received */
            ERR_DEVICE = 0x06,  /* Device type mismatch between program file and target device */
            ERR_VERSION = 0x07, /* Program file version mismatch between program file and target device */
            ERR_CHECKSUM = 0x08,/* The checksum provided with the provided program data is not valid */
            ERR_ARRAY = 0x09,   /* The provided flash array ID is invalid */
            ERR_ROW = 0x0A,     /* The provided flash row is invalid, outside the array bounds */
            ERR_PROTECT = 0x0B, /* The provided flash rows are marked protected and can not be erased */
            ERR_APP = 0x0C,     /* The application verification routine returned an invalid status */
            ERR_ACTIVE = 0x0D,  /* Verification of the active image is not allowed */
            ERR_UNDEFINED = 0x0E,
            ERR_UNKNOWN = 0x0F,
        }
    }
}
