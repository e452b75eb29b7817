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
        public const uint SiliconId = 0x1E9602AA;
        public const byte SiliconRevision = 0x00;

        private const int FirstRow = 0x0000, LastRow = 0x01FF;
        private static readonly byte[] Version = { 0x01, 0x1E, 0x00 };
        private static readonly long FlashTicks = Stopwatch.Frequency * 2 / 1000;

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
                return;
            foreach (string line in File.ReadAllLines(stateFile))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string name = line.Substring(0, eq), value = line.Substring(eq + 1).Trim();
                if (name == "key")
                    m_key = value;
                else if (name == "active")
                    m_active = value;
                else if (name.Length == 6 && name[1] == ':')
                {
                    try
                    {
                        int key = Convert.ToInt32(name.Substring(0, 1), 16) << 16 | Convert.ToInt32(name.Substring(2), 16);
                        byte[] data = new byte[value.Length / 2];
                        for (int i = 0; i < data.Length; i++)
                            data[i] = Convert.ToByte(value.Substring(2 * i, 2), 16);
                        m_rows[key] = data;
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
                        return;
                    int len = m_in[2] | m_in[3] << 8;
                    if (m_in.Count < len + 7)
                        return;
                    byte[] frame = m_in.GetRange(0, len + 7).ToArray();
                    m_in.RemoveRange(0, len + 7);
                    long delay = 0;
                    List<byte> answer = new List<byte>();
                    byte status = Handle(frame, len, answer, ref delay);
                    Queue(status, answer, delay);
                }
            }
        }

        /// <summary>True when answer bytes are queued and their ready-time has passed.</summary>
        public bool AnswerReady
        {
            get { lock (m_lock) return m_out.Count > 0 && Stopwatch.GetTimestamp() >= m_readyAt; }
        }

        /// <summary>Copies up to count queued answer bytes into buffer at offset if AnswerReady;
        /// returns the number copied (0 when none is ready).</summary>
        public int Transmit(byte[] buffer, int offset, int count)
        {
            lock (m_lock)
            {
                if (!AnswerReady)
                    return 0;
                int n = Math.Min(count, m_out.Count);
                m_out.CopyTo(0, buffer, offset, n);
                m_out.RemoveRange(0, n);
                return n;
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
                    lines.Add(string.Format("{0:X1}:{1:X4}={2}", row.Key >> 16, row.Key & 0xFFFF,
                        BitConverter.ToString(row.Value).Replace("-", "")));
                File.WriteAllLines(m_stateFile, lines.ToArray());
            }
        }

        // Checks and carries out one frame; returns the status and fills the answer data.
        private byte Handle(byte[] f, int len, List<byte> answer, ref long delay)
        {
            if (f[len + 6] != 0x17)
                return 0x03;
            if ((f[len + 4] | f[len + 5] << 8) != Checksum(f, len + 4))
                return 0x08;
            byte cmd = f[1];
            int need = cmd == 0x32 || cmd == 0x36 ? 1 : cmd == 0x34 || cmd == 0x3A ? 3 : cmd == 0x3B ? 0 : -1;
            if (need >= 0 && len != need || cmd == 0x38 && len != 0 && len != 6 || cmd == 0x39 && len < 3)
                return 0x03;
            if (cmd == 0x32 || cmd == 0x34 || cmd == 0x39 || cmd == 0x3A)
            {
                if (f[4] > 1)
                    return 0x09;
                if (cmd != 0x32 && ((f[5] | f[6] << 8) < FirstRow || (f[5] | f[6] << 8) > LastRow))
                    return 0x0A;
            }
            int key = f[4] << 16 | f[5] | f[6] << 8;
            byte[] stored;
            switch (cmd)
            {
                case 0x38:
                    m_key = BitConverter.ToString(f, 4, len).Replace("-", "");
                    m_rowBuffer.Clear();
                    answer.AddRange(BitConverter.GetBytes(SiliconId));
                    answer.Add(SiliconRevision);
                    answer.AddRange(Version);
                    return 0;
                case 0x32:
                    answer.AddRange(new byte[] { FirstRow & 0xFF, FirstRow >> 8, LastRow & 0xFF, LastRow >> 8 });
                    return 0;
                case 0x37:
                    for (int i = 0; i < len; i++)
                        m_rowBuffer.Add(f[4 + i]);
                    return 0;
                case 0x39:
                    for (int i = 3; i < len; i++)
                        m_rowBuffer.Add(f[4 + i]);
                    m_rows[key] = m_rowBuffer.ToArray();
                    m_rowBuffer.Clear();
                    delay = FlashTicks;
                    return 0;
                case 0x34:
                    m_rows.Remove(key);
                    delay = FlashTicks;
                    return 0;
                case 0x3A:
                    int sum = 0;
                    if (m_rows.TryGetValue(key, out stored))
                        foreach (byte b in stored)
                            sum += b;
                    answer.Add((byte)(256 - (sum & 0xFF)));
                    return 0;
                case 0x36:
                    m_active = f[4].ToString();
                    return 0;
                case 0x3B:
                    try
                    {
                        Save();
                        return 0;
                    }
                    catch (Exception e)
                    {
                        if (e is IOException || e is UnauthorizedAccessException)
                            return 0x0F;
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
            byte[] a = new byte[data.Count + 7];
            a[0] = 0x01;
            a[1] = status;
            a[2] = (byte)data.Count;
            a[3] = (byte)(data.Count >> 8);
            data.CopyTo(a, 4);
            ushort sum = Checksum(a, data.Count + 4);
            a[data.Count + 4] = (byte)sum;
            a[data.Count + 5] = (byte)(sum >> 8);
            a[data.Count + 6] = 0x17;
            m_out.AddRange(a);
        }

        private static ushort Checksum(byte[] b, int n)
        {
            int sum = 0;
            for (int i = 0; i < n; i++)
                sum += b[i];
            return (ushort)(-sum);
        }
    }
}
