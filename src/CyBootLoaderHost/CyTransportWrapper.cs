using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// Carries the native bootloader library's byte stream to a transport handler. Each method
    /// fits the CyBootLoaderUtils delegate of its name: 0 on success, else the transport's message
    /// is logged and the communication code (1 open, 2 close, 3 read, 4 write) is returned.
    /// </summary>
    public class CyTransportWrapper
    {
        private const int COMM_ERR_OPEN = 1;
        private const int COMM_ERR_CLOSE = 2;
        private const int COMM_ERR_READ = 3;
        private const int COMM_ERR_WRITE = 4;

        private readonly ICyTransportHandler m_handler;
        private readonly Action<string> m_log;

        public CyTransportWrapper(ICyTransportHandler handler, Action<string> log)
        {
            m_handler = handler;
            m_log = log;
        }

        public uint MaxTransferSize
        {
            get { return m_handler.MaxTransferSize; }
        }

        public int OpenConnection()
        {
            return Result(m_handler.Open(), COMM_ERR_OPEN);
        }

        public int CloseConnection()
        {
            return Result(m_handler.Close(), COMM_ERR_CLOSE);
        }

        public int ReadData(IntPtr buffer, int size)
        {
            byte[] data = new byte[size];
            CyErr err = m_handler.Read(data);
            if (err.IsOk)
            {
                Marshal.Copy(data, 0, buffer, size);
            }
            return Result(err, COMM_ERR_READ);
        }

        public int WriteData(IntPtr buffer, int size)
        {
            byte[] data = new byte[size];
            Marshal.Copy(buffer, data, 0, size);
            return Result(m_handler.Write(data), COMM_ERR_WRITE);
        }

        private int Result(CyErr err, int code)
        {
            if (err.IsOk)
            {
                return 0;
            }
            m_log(err.Message);
            return code;
        }
    }
}
