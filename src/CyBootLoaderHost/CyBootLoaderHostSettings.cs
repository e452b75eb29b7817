/*
 * Keeps the Bootloader Host's per-user choices through ApplicationSettingsBase. Each property
 * reads and writes the indexer entry of its own name, casting the stored object back to the
 * property's type. A value not yet saved comes from its DefaultSettingValue string, converted to
 * that type. The same object also implements the transport's protocol-filter, port-table and
 * transport-settings interfaces, so transport code can read the port, options and filters from it.
 * Obtained through CyApp.AquireSettings, one instance is shared per process and saved when the
 * process exits.
 */
using System.Configuration;

using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// The user's settings of the Bootloader Host, kept across runs.
    /// </summary>
    public class CyBootLoaderHostSettings : ApplicationSettingsBase, ICyProtocolFilterSetting, ICyPortTableSetting, ICyTransportSettings
    {
        /// <summary>The .cyacd file chosen last.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectedFile
        {
            // The indexer returns object, so the cast to string gives null if null was stored; the
            // default is the empty string.
            get { return (string)this["SelectedFile"]; }
            set { this["SelectedFile"] = value; }
        }

        /// <summary>The six key bytes, the first box in the most significant byte.</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public ulong SelectedSecurityKey
        {
            // Unboxing works only because the setting's type is ulong; the default "0" becomes
            // 0UL. For example, boxes 01 02 03 04 05 06 give 0x010203040506.
            get { return (ulong)this["SelectedSecurityKey"]; }
            set { this["SelectedSecurityKey"] = value; }
        }

        /// <summary>
        /// Defaults off, and SelectedSecurityKey keeps its value while this is false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseSecurityKey
        {
            get { return (bool)this["UseSecurityKey"]; }
            set { this["UseSecurityKey"] = value; }
        }

        /// <summary>The name of the port to select at start.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectedDevice
        {
            get { return (string)this["SelectedDevice"]; }
            set { this["SelectedDevice"] = value; }
        }

        /// <summary>The options of every protocol, "Protocol.Name=value" a line.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string PortOptions
        {
            // The options are one string of lines, so n options take n lines; the empty default
            // holds none.
            get { return (string)this["PortOptions"]; }
            set { this["PortOptions"] = value; }
        }

        /// <summary>
        /// The VID and PID are kept as text, so the empty default stays distinct from any number
        /// typed in.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FilterUsbVid
        {
            get { return (string)this["FilterUsbVid"]; }
            set { this["FilterUsbVid"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FilterUsbPid
        {
            get { return (string)this["FilterUsbPid"]; }
            set { this["FilterUsbPid"] = value; }
        }

        /// <summary>
        /// All five FilterShow flags default to True, so fresh settings have every kind turned on.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FilterShowUsb
        {
            get { return (bool)this["FilterShowUsb"]; }
            set { this["FilterShowUsb"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FilterShowUart
        {
            get { return (bool)this["FilterShowUart"]; }
            set { this["FilterShowUart"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FilterShowI2c
        {
            get { return (bool)this["FilterShowI2c"]; }
            set { this["FilterShowI2c"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FilterShowSpi
        {
            get { return (bool)this["FilterShowSpi"]; }
            set { this["FilterShowSpi"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FilterShowBle
        {
            get { return (bool)this["FilterShowBle"]; }
            set { this["FilterShowBle"] = value; }
        }
    }
}
