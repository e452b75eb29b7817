// Stand-in for the target board behind the simulated ports: answers the bootloader packet
// protocol and keeps its flash in a text file between runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Transport
{
    public sealed class CySimulatedTarget
    {
        public const uint SILICON_ID = 0x1E9602AA;
        public const byte SILICON_REVISION = 0x00;

        private const int FIRST_ROW = 0x0000;
        private const int LAST_ROW = 0x01FF;
        private static readonly byte[] BOOTLOADER_VERSION = { 0x01, 0x1E, 0x00 };
        private static readonly long FLASH_TICKS = Stopwatch.Frequency * 2 / 1000;

        private readonly object m_lock = new object();
        private readonly string m_stateFile;
        private readonly SortedDictionary<int, byte[]> m_rows = new SortedDictionary<int, byte[]>();
        private readonly List<byte> m_in = new List<byte>();
        private readonly List<byte> m_out = new List<byte>();
        private readonly List<byte> m_rowBuffer = new List<byte>();
        private long m_readyAt;
        private string m_key = "";
        private string m_active = "";

        /// <summary>Flash file: LocalApplicationData/bootloader_host/target_flash.txt</summary>
        public static string DefaultStateFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData), "bootloader_host", "target_flash.txt");
            }
        }

        public CySimulatedTarget(string stateFile)
        {
            m_stateFile = stateFile;
            if (!File.Exists(stateFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(stateFile))
            {
                int separator = line.IndexOf('=');
                if (separator < 0)
                {
                    continue;
                }
                string name = line.Substring(0, separator);
                string value = line.Substring(separator + 1).Trim();
                if (name == "key")
                {
                    m_key = value;
                }
                else if (name == "active")
                {
                    m_active = value;
                }
                else if (name.Length == 6 && name[1] == ':')
                {
                    try
                    {
                        int rowKey = Convert.ToInt32(name.Substring(0, 1), 16) << 16 | Convert.ToInt32(name.Substring(2), 16);
                        byte[] data = new byte[value.Length / 2];
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] = Convert.ToByte(value.Substring(2 * i, 2), 16);
                        }
                        m_rows[rowKey] = data;
                    }
                    catch (FormatException)
                    {
                    }
                }
            }
        }

        /// <summary>Bytes from the host. Partial frames are kept until complete; each complete
        /// frame is answered (answer queued).</summary>
        public void Receive(byte[] data)
        {
            lock (m_lock)
            {
                m_in.AddRange(data);
                while (true)
                {
                    int start = m_in.IndexOf(0x01);
                    m_in.RemoveRange(0, start < 0 ? m_in.Count : start);
                    if (m_in.Count < 4)
                    {
                        return;
                    }
                    int length = m_in[2] | m_in[3] << 8;
                    if (m_in.Count < length + 7)
                    {
                        return;
                    }
                    byte[] frame = m_in.GetRange(0, length + 7).ToArray();
                    m_in.RemoveRange(0, length + 7);
                    long delay = 0;
                    List<byte> answer = new List<byte>();
                    byte status = Handle(frame, length, answer, ref delay);
                    Queue(status, answer, delay);
                }
            }
        }

        /// <summary>True when answer bytes are queued and their ready-time has passed.</summary>
        public bool AnswerReady
        {
            get
            {
                lock (m_lock)
                {
                    return m_out.Count > 0 && Stopwatch.GetTimestamp() >= m_readyAt;
                }
            }
        }

        /// <summary>Copies up to count queued answer bytes into buffer at offset if AnswerReady;
        /// returns the number copied (0 when none is ready).</summary>
        public int Transmit(byte[] buffer, int offset, int count)
        {
            lock (m_lock)
            {
                if (!AnswerReady)
                {
                    return 0;
                }
                int copied = Math.Min(count, m_out.Count);
                m_out.CopyTo(0, buffer, offset, copied);
                m_out.RemoveRange(0, copied);
                return copied;
            }
        }

        /// <summary>Writes the flash file.</summary>
        public void Save()
        {
            lock (m_lock)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(m_stateFile));
                Directory.CreateDirectory(dir);
                List<string> lines = new List<string> { "key=" + m_key, "active=" + m_active };
                foreach (KeyValuePair<int, byte[]> row in m_rows)
                {
                    lines.Add(string.Format("{0:X1}:{1:X4}={2}", row.Key >> 16, row.Key & 0xFFFF,
                        BitConverter.ToString(row.Value).Replace("-", "")));
                }
                File.WriteAllLines(m_stateFile, lines.ToArray());
            }
        }

        // Checks and carries out one frame; returns the status and fills the answer data.
        private byte Handle(byte[] frame, int length, List<byte> answer, ref long delay)
        {
            if (frame[length + 6] != 0x17)
            {
                return 0x03;
            }
            if ((frame[length + 4] | frame[length + 5] << 8) != Checksum(frame, length + 4))
            {
                return 0x08;
            }
            byte command = frame[1];
            int fixedLength = command == 0x32 || command == 0x36 ? 1 : command == 0x34 || command == 0x3A ? 3 : command == 0x3B ? 0 : -1;
            if (fixedLength >= 0 && length != fixedLength || command == 0x38 && length != 0 && length != 6 || command == 0x39 && length < 3)
            {
                return 0x03;
            }
            int rowNumber = frame[5] | frame[6] << 8;
            if (command == 0x32 || command == 0x34 || command == 0x39 || command == 0x3A)
            {
                if (frame[4] > 1)
                {
                    return 0x09;
                }
                if (command != 0x32 && (rowNumber < FIRST_ROW || rowNumber > LAST_ROW))
                {
                    return 0x0A;
                }
            }
            int rowKey = frame[4] << 16 | rowNumber;
            byte[] stored;
            switch (command)
            {
                case 0x38:
                    m_key = BitConverter.ToString(frame, 4, length).Replace("-", "");
                    m_rowBuffer.Clear();
                    answer.AddRange(BitConverter.GetBytes(SILICON_ID));
                    answer.Add(SILICON_REVISION);
                    answer.AddRange(BOOTLOADER_VERSION);
                    return 0;
                case 0x32:
                    answer.AddRange(new byte[] { FIRST_ROW & 0xFF, FIRST_ROW >> 8, LAST_ROW & 0xFF, LAST_ROW >> 8 });
                    return 0;
                case 0x37:
                    for (int i = 0; i < length; i++)
                    {
                        m_rowBuffer.Add(frame[4 + i]);
                    }
                    return 0;
                case 0x39:
                    for (int i = 3; i < length; i++)
                    {
                        m_rowBuffer.Add(frame[4 + i]);
                    }
                    m_rows[rowKey] = m_rowBuffer.ToArray();
                    m_rowBuffer.Clear();
                    delay = FLASH_TICKS;
                    return 0;
                case 0x34:
                    m_rows.Remove(rowKey);
                    delay = FLASH_TICKS;
                    return 0;
                case 0x3A:
                    int sum = 0;
                    if (m_rows.TryGetValue(rowKey, out stored))
                    {
                        foreach (byte value in stored)
                        {
                            sum += value;
                        }
                    }
                    answer.Add((byte)(256 - (sum & 0xFF)));
                    return 0;
                case 0x36:
                    m_active = frame[4].ToString();
                    return 0;
                case 0x3B:
                    try
                    {
                        // Rows programmed or erased by earlier frames exist only in memory until
                        // this call writes the flash file. A run that ends before this command
                        // keeps none of its changes, unlike a real board, whose flash holds each
                        // written row at once.
                        Save();
                        return 0;
                    }
                    catch (Exception e)
                    {
                        if (e is IOException || e is UnauthorizedAccessException)
                        {
                            return 0x0F;
                        }
                        throw;
                    }
                default:
                    return 0x05;
            }
        }

        private void Queue(byte status, List<byte> data, long delay)
        {
            long ready = Stopwatch.GetTimestamp() + delay;
            if (m_out.Count == 0 || ready > m_readyAt)
                m_readyAt = ready;
            byte[] frame = new byte[data.Count + 7];
            frame[0] = 0x01;
            frame[1] = status;
            frame[2] = (byte)data.Count;
            frame[3] = (byte)(data.Count >> 8);
            data.CopyTo(frame, 4);
            ushort sum = Checksum(frame, data.Count + 4);
            frame[data.Count + 4] = (byte)sum;
            frame[data.Count + 5] = (byte)(sum >> 8);
            frame[data.Count + 6] = 0x17;
            m_out.AddRange(frame);
        }

        private static ushort Checksum(byte[] bytes, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += bytes[i];
            }
            return (ushort)(-sum);
        }
    }
}
