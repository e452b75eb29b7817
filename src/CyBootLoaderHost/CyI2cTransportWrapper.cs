using System.Diagnostics;
using System.Threading;

using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Tools.CyBootLoaderHost.Properties;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// Makes an I2C handler serve as the bootloader's byte stream: writes and reads become I2C
    /// transfers to the slave address in the options, and a read is tried again until the target
    /// answers or the time runs out.
    /// </summary>
    public class CyI2cTransportWrapper : ICyTransportHandler
    {
        private const int READ_TIMEOUT_MS = 1000;

        private readonly CyI2cTransportHandler m_handler;

        public CyI2cTransportWrapper(CyI2cTransportHandler handler)
        {
            m_handler = handler;
        }

        public CyTransportOptions Options
        {
            get { return m_handler.Options; }
        }

        public uint MaxTransferSize
        {
            get { return m_handler.MaxTransferSize; }
        }

        public CyErr SetParameter(string protocol, string key, string value)
        {
            return m_handler.SetParameter(protocol, key, value);
        }

        public CyErr Open()
        {
            return m_handler.Open();
        }

        public CyErr Close()
        {
            return m_handler.Close();
        }

        public CyErr Write(byte[] data)
        {
            return m_handler.I2cWrite(m_handler.SlaveAddress, data);
        }

        public CyErr Read(byte[] buffer)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (m_handler.I2cRead(m_handler.SlaveAddress, buffer).IsNotOk)
            {
                if (watch.ElapsedMilliseconds > READ_TIMEOUT_MS)
                {
                    return new CyErr(Resources.I2cErrorReadTimedOut);
                }
                Thread.Sleep(1);
            }
            return CyErr.Ok;
        }
    }
}
