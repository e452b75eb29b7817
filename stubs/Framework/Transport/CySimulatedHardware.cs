// Stand-in for the hardware that the maker's transport framework finds: a USB bridge that carries
// I2C, SPI and UART, a serial port, a USB HID bootloader and an FTDI cable. Behind every one of
// them is the same simulated target board (CySimulatedTarget), which keeps its flash in a file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;
using NorleNo.CyAutomation;

namespace NorleNo.Common.Transport
{
    /// <summary>The ports of the simulated hardware.</summary>
    public class CySimulatedChannelMgr : ICyChannelMgr
    {
        private readonly List<ICyTransportChannel> m_channels = new List<ICyTransportChannel>
        {
            new CyBridgeChannel("USB Bridge 0001", new CyUsbTarget(0x04B4, 0xF139)),
            new CySimulatedChannel("COM1", new CyAutoDbgProtocol[] { CyAutoDbgProtocol.CyBtldrProtocol_UART }),
            new CyUsbChannel("USB HID Bootloader", CyAutoDbgProtocol.CyBtldrProtocol_USBFS, new CyUsbTarget(0x04B4, 0xB71D)),
            new CyUsbChannel("FTDI Cable A1B2", CyAutoDbgProtocol.CyBtldrProtocol_FTDI, new CyUsbTarget(0x0403, 0x6001)),
        };

        public IEnumerable<ICyTransportChannel> Channels { get { return m_channels; } }
    }

    public class CyUsbTarget : ICyUsbTarget
    {
        public CyUsbTarget(ushort vendorId, ushort productId)
        {
            VendorID = vendorId;
            ProductID = productId;
        }

        public ushort VendorID { get; private set; }

        public ushort ProductID { get; private set; }

        public string Name { get { return String.Format("USB device {0:X4}:{1:X4}", VendorID, ProductID); } }
    }

    /// <summary>A channel to the simulated target over the given protocols.</summary>
    public class CySimulatedChannel : ICyTransportChannel
    {
        private bool m_acquired;

        public CySimulatedChannel(string name, IList<CyAutoDbgProtocol> protocols, params ICyTransportTarget[] targets)
        {
            Name = name;
            SupportedProtocols = protocols;
            Targets = targets;
        }

        public string Name { get; private set; }

        public IList<CyAutoDbgProtocol> SupportedProtocols { get; private set; }

        public IEnumerable<ICyTransportTarget> Targets { get; private set; }

        public IEnumerable<Type> SupportedTransferTypes
        {
            get
            {
                foreach (Type type in new Type[] { typeof(ICyI2cChannel), typeof(ICySpiChannel), typeof(ICyUsbChannel) })
                {
                    if (type.IsInstanceOfType(this))
                    {
                        yield return type;
                    }
                }
            }
        }

        public CyErr AcquireChannel()
        {
            m_acquired = true;
            return CyErr.Ok;
        }

        public void UnacquireChannel()
        {
            m_acquired = false;
        }

        public string GetStatusReport(bool verbose)
        {
            string report = String.Format("{0}: {1}", Name, m_acquired ? "acquired" : "not acquired");
            if (verbose)
            {
                List<string> protocols = new List<CyAutoDbgProtocol>(SupportedProtocols).ConvertAll(CyPort.ShortName);
                report += Environment.NewLine + "Protocols: " + String.Join(", ", protocols);
                foreach (ICyTransportTarget target in Targets)
                {
                    report += Environment.NewLine + "Target: " + target.Name;
                }
            }
            return report;
        }

        public ICyTransportHandler CreateTransportHandler(CyAutoDbgProtocol protocol, ICyTransportSettings settings)
        {
            CyTransportOptions options = CyTransportOptions.ForProtocol(protocol, settings);
            if (!SupportedProtocols.Contains(protocol))
            {
                // Opening fails, as on hardware.
                return new CyTransportHandler(protocol, options, String.Format("{0} does not carry {1}", Name, CyPort.ShortName(protocol)));
            }
            if (protocol == CyAutoDbgProtocol.CyBtldrProtocol_I2C)
            {
                return new CyI2cTransportHandler(options);
            }
            return new CyTransportHandler(protocol, options);
        }
    }

    /// <summary>A USB bridge that carries I2C, SPI and UART.</summary>
    public class CyBridgeChannel : CySimulatedChannel, ICyI2cChannel, ICySpiChannel
    {
        public CyBridgeChannel(string name, ICyUsbTarget target)
            : base(name, new CyAutoDbgProtocol[] { CyAutoDbgProtocol.CyBtldrProtocol_I2C,
                CyAutoDbgProtocol.CyBtldrProtocol_SPI, CyAutoDbgProtocol.CyBtldrProtocol_UART }, target)
        {
        }

        CyI2cTransportHandler ICyI2cChannel.GetTransportHandler(ICyTransportSettings settings)
        {
            return (CyI2cTransportHandler)CreateTransportHandler(CyAutoDbgProtocol.CyBtldrProtocol_I2C, settings);
        }

        ICyTransportHandler ICySpiChannel.GetTransportHandler(ICyTransportSettings settings)
        {
            return CreateTransportHandler(CyAutoDbgProtocol.CyBtldrProtocol_SPI, settings);
        }
    }

    /// <summary>A USB device that speaks one protocol.</summary>
    public class CyUsbChannel : CySimulatedChannel, ICyUsbChannel
    {
        public CyUsbChannel(string name, CyAutoDbgProtocol protocol, ICyUsbTarget target)
            : base(name, new CyAutoDbgProtocol[] { protocol }, target)
        {
        }

        public ICyTransportHandler GetTransportHandler(ICyTransportSettings settings)
        {
            return CreateTransportHandler(SupportedProtocols[0], settings);
        }
    }
}

namespace NorleNo.Common.Transport.DataTransfer
{
    /// <summary>
    /// A byte stream to the simulated target. Bytes sent with line settings other than the
    /// target's (115200 baud 8N1, SPI mode 0) are lost, as on a real line.
    /// </summary>
    public class CyTransportHandler : ICyTransportHandler
    {
        private const int READ_TIMEOUT_MS = 1000;
        private readonly string m_openError;
        private CySimulatedTarget m_target;

        public CyTransportHandler(CyAutoDbgProtocol protocol, CyTransportOptions options, string openError = null)
        {
            Protocol = protocol;
            Options = options;
            m_openError = openError;
        }

        public CyAutoDbgProtocol Protocol { get; private set; }

        public CyTransportOptions Options { get; private set; }

        public uint MaxTransferSize
        {
            get
            {
                switch (Protocol)
                {
                    case CyAutoDbgProtocol.CyBtldrProtocol_UART:
                    case CyAutoDbgProtocol.CyBtldrProtocol_FTDI:
                        return 256;
                    default:
                        return 64;
                }
            }
        }

        public CyErr SetParameter(string protocol, string key, string value)
        {
            if (protocol != Protocol.ToString())
            {
                return new CyErr(String.Format("The port speaks {0}, not {1}", Protocol, protocol));
            }
            if (Options == null)
            {
                return new CyErr(String.Format("{0} has no option {1}", Protocol, key));
            }
            return Options.SetValue(key, value);
        }

        public CyErr Open()
        {
            if (m_openError != null)
            {
                return new CyErr(m_openError);
            }
            if (Options != null && !Options.ValidSettings)
            {
                return new CyErr("The port options are not valid");
            }
            m_target = new CySimulatedTarget(CySimulatedTarget.DefaultStateFile);
            return CyErr.Ok;
        }

        public CyErr Close()
        {
            if (m_target != null)
            {
                m_target.Save();
                m_target = null;
            }
            return CyErr.Ok;
        }

        public CyErr Write(byte[] data)
        {
            return Deliver(data, LineMatchesTarget());
        }

        public CyErr Read(byte[] buffer)
        {
            Stopwatch watch = Stopwatch.StartNew();
            int count = 0;
            while (m_target != null && count < buffer.Length)
            {
                count += m_target.Transmit(buffer, count, buffer.Length - count);
                if (count < buffer.Length)
                {
                    if (watch.ElapsedMilliseconds > READ_TIMEOUT_MS)
                    {
                        return new CyErr(String.Format("Read timed out after {0} of {1} bytes", count, buffer.Length));
                    }
                    Thread.Sleep(1);
                }
            }
            return (m_target == null) ? new CyErr("The port is not open") : CyErr.Ok;
        }

        /// <summary>One try to take a whole answer from the target: false when none is ready.</summary>
        protected bool TryTake(byte[] buffer)
        {
            return m_target != null && m_target.AnswerReady && m_target.Transmit(buffer, 0, buffer.Length) == buffer.Length;
        }

        protected bool IsOpen { get { return m_target != null; } }

        /// <summary>Sends one transfer; the target gets it only when it can hear it.</summary>
        protected CyErr Deliver(byte[] data, bool heard)
        {
            if (m_target == null)
            {
                return new CyErr("The port is not open");
            }
            if (data.Length > MaxTransferSize)
            {
                return new CyErr(String.Format("{0} bytes are more than one transfer of {1} bytes", data.Length, MaxTransferSize));
            }
            if (heard)
            {
                m_target.Receive(data);
            }
            return CyErr.Ok;
        }

        private bool LineMatchesTarget()
        {
            switch (Protocol)
            {
                case CyAutoDbgProtocol.CyBtldrProtocol_UART:
                    return Options.GetValue("BaudRate") == "115200" && Options.GetValue("DataBits") == "8" &&
                        Options.GetValue("Parity") == "None" && Options.GetValue("StopBits") == "1";
                case CyAutoDbgProtocol.CyBtldrProtocol_FTDI:
                    return Options.GetValue("BaudRate") == "115200";
                case CyAutoDbgProtocol.CyBtldrProtocol_SPI:
                    return Options.GetValue("Mode") == "0";
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// I2C to the simulated target, which answers at address 0x08. Each read or write is one
    /// transfer; a read that the target cannot answer yet is not acknowledged.
    /// </summary>
    public class CyI2cTransportHandler : CyTransportHandler
    {
        public const byte TARGET_ADDRESS = 0x08;

        public CyI2cTransportHandler(CyTransportOptions options)
            : base(CyAutoDbgProtocol.CyBtldrProtocol_I2C, options)
        {
        }

        /// <summary>The slave address set in the options.</summary>
        public byte SlaveAddress
        {
            get
            {
                byte address;
                CyBasic.ParseByteStrict(Options.GetValue("Address"), out address);
                return address;
            }
        }

        public CyErr I2cWrite(byte address, byte[] data)
        {
            if (IsOpen && address != TARGET_ADDRESS)
            {
                return new CyErr(String.Format("No device acknowledged address 0x{0:X2}", address));
            }
            return Deliver(data, true);
        }

        public CyErr I2cRead(byte address, byte[] buffer)
        {
            if (address != TARGET_ADDRESS || !TryTake(buffer))
            {
                return new CyErr(String.Format("Read from address 0x{0:X2} not acknowledged", address));
            }
            return CyErr.Ok;
        }
    }
}
