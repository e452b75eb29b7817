// Stand-in for the maker's transport framework: the types that name ports, channels and handlers.
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.CyAutomation;

namespace NorleNo.CyAutomation
{
    /// <summary>The bootloader protocols a port can speak.</summary>
    public enum CyAutoDbgProtocol
    {
        CyBtldrProtocol_FTDI,
        CyBtldrProtocol_I2C,
        CyBtldrProtocol_SPI,
        CyBtldrProtocol_UART,
        CyBtldrProtocol_USBFS,
    }
}

namespace NorleNo.Common.Transport.Settings
{
    /// <summary>Which ports the port list shows.</summary>
    public interface ICyProtocolFilterSetting
    {
        string FilterUsbVid { get; set; }
        string FilterUsbPid { get; set; }
        bool FilterShowUsb { get; set; }
        bool FilterShowUart { get; set; }
        bool FilterShowI2c { get; set; }
        bool FilterShowSpi { get; set; }
        bool FilterShowBle { get; set; }
    }

    /// <summary>The port that the port list selects at start.</summary>
    public interface ICyPortTableSetting
    {
        string SelectedDevice { get; set; }
    }

    /// <summary>The port options, kept as "Protocol.Name=value" lines.</summary>
    public interface ICyTransportSettings
    {
        string PortOptions { get; set; }
    }
}

namespace NorleNo.Common.Transport.DataTransfer
{
    /// <summary>An open-able byte stream to the target through one port and protocol.</summary>
    public interface ICyTransportHandler
    {
        /// <summary>The protocol's options control, or null.</summary>
        NorleNo.Common.Transport.GUI.CyTransportOptions Options { get; }

        /// <summary>Sets an option by name for the given protocol.</summary>
        CyErr SetParameter(string protocol, string key, string value);

        /// <summary>The largest frame one write may carry.</summary>
        uint MaxTransferSize { get; }

        CyErr Open();

        CyErr Close();

        CyErr Write(byte[] data);

        /// <summary>Fills the whole buffer, or fails.</summary>
        CyErr Read(byte[] buffer);
    }
}

namespace NorleNo.Common.Transport
{
    /// <summary>A device found behind a channel.</summary>
    public interface ICyTransportTarget
    {
        string Name { get; }
    }

    public interface ICyUsbTarget : ICyTransportTarget
    {
        ushort VendorID { get; }
        ushort ProductID { get; }
    }

    /// <summary>A piece of hardware that carries one or more protocols to a target.</summary>
    public interface ICyTransportChannel
    {
        string Name { get; }

        /// <summary>The bootloader protocols this channel carries.</summary>
        IList<CyAutoDbgProtocol> SupportedProtocols { get; }

        /// <summary>The channel interfaces (ICyI2cChannel, ...) it implements.</summary>
        IEnumerable<Type> SupportedTransferTypes { get; }

        IEnumerable<ICyTransportTarget> Targets { get; }

        CyErr AcquireChannel();

        void UnacquireChannel();

        string GetStatusReport(bool verbose);

        ICyTransportHandler CreateTransportHandler(CyAutoDbgProtocol protocol, ICyTransportSettings settings);
    }

    public interface ICyI2cChannel : ICyTransportChannel
    {
        CyI2cTransportHandler GetTransportHandler(ICyTransportSettings settings);
    }

    public interface ICySpiChannel : ICyTransportChannel
    {
        ICyTransportHandler GetTransportHandler(ICyTransportSettings settings);
    }

    public interface ICyUsbChannel : ICyTransportChannel
    {
        ICyTransportHandler GetTransportHandler(ICyTransportSettings settings);
    }

    /// <summary>Finds the channels of one kind of hardware.</summary>
    public interface ICyChannelMgr
    {
        IEnumerable<ICyTransportChannel> Channels { get; }
    }

    /// <summary>A channel with one of its protocols: one row of the port list.</summary>
    public class CyPort
    {
        public CyPort(ICyTransportChannel channel, CyAutoDbgProtocol protocol)
        {
            Channel = channel;
            Protocol = protocol;
        }

        public ICyTransportChannel Channel { get; private set; }

        public CyAutoDbgProtocol Protocol { get; private set; }

        public string Name
        {
            get { return Channel.Name + " (" + ShortName(Protocol) + ")"; }
        }

        /// <summary>The protocol's name as people read it: UART, I2C, ...</summary>
        public static string ShortName(CyAutoDbgProtocol protocol)
        {
            return protocol.ToString().Replace("CyBtldrProtocol_", "");
        }

        public string GetStatusReport()
        {
            return Channel.GetStatusReport(true);
        }

        public ICyTransportHandler CreateTransportHandler(ICyTransportSettings settings)
        {
            return Channel.CreateTransportHandler(Protocol, settings);
        }
    }

    public class CyPortSelectionChangedArgs : EventArgs
    {
        public CyPortSelectionChangedArgs(CyErr err, CyPort port)
        {
            Err = err;
            Port = port;
        }

        /// <summary>The result of acquiring the selected port's channel.</summary>
        public CyErr Err { get; private set; }

        /// <summary>The selected port, or null when none is.</summary>
        public CyPort Port { get; private set; }
    }
}
