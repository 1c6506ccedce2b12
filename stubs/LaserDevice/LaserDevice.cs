// Stand-in for the QCW laser power supply's controller board, a device that can't be had here. It
// opens a Linux pseudo-terminal, gives the other end's path as PortName, and answers Laser's hex
// frames from a register file of 65536 16-bit words that a test can set and read.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Stubs
{
    public sealed class LaserDevice : IDisposable
    {
        /// <summary>
        /// The register file; written frames store here and read frames answer from here.
        /// </summary>
        public readonly ushort[] Registers = new ushort[65536];

        /// <summary>
        /// A silent device answers nothing, as one switched off or unplugged.
        /// </summary>
        public bool Silent;

        public string PortName { get; }

        const int WAVE_BASE_ADDR = 0x42, MCU_WAVE_LEN = 21;
        readonly int master, slave;
        readonly Thread thread;
        volatile bool stopped;

        public LaserDevice()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new InvalidOperationException("no pseudo-terminal");
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
            // Holding the other end open keeps the master from hanging up between the port's
            // opens; raw mode passes the bytes unchanged both ways.
            slave = open(PortName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        void Run()
        {
            while (!stopped)
            {
                byte[] burst = ReadBurst();
                if (burst.Length == 0 || Silent) continue;
                byte[] reply = Answer(burst);
                if (reply != null) write(master, reply, reply.Length);
            }
        }

        /// <summary>
        /// Collects one frame: the bytes that arrive until the line has been quiet for 20 ms.
        /// </summary>
        byte[] ReadBurst()
        {
            var burst = new List<byte>();
            byte[] buffer = new byte[4096];
            var fds = new PollFd[] { new PollFd { fd = master, events = POLLIN } };
            while (!stopped && poll(fds, 1, burst.Count == 0 ? 100 : 20) > 0)
            {
                int n = read(master, buffer, buffer.Length);
                if (n <= 0) break;
                for (int i = 0; i < n; i++) burst.Add(buffer[i]);
            }
            return burst.ToArray();
        }

        /// <summary>
        /// 5A A5, then the command word; the checksum words Laser appends are not checked. A frame
        /// without the header, cut short or with another command gets no answer.
        /// </summary>
        byte[] Answer(byte[] frame)
        {
            if (frame.Length < 4 || frame[0] != 0x5A || frame[1] != 0xA5) return null;
            try
            {
                int address;
                switch (Word(frame, 1))
                {
                    case 0x0001:
                        address = Word(frame, 3);
                        Store(frame, 4, Word(frame, 2), address);
                        return Reply(new List<int> { 0x0007, 0x0000, address });
                    case 0x0002:
                        int count = Word(frame, 2);
                        address = Word(frame, 3);
                        var words = new List<int> { 0x0002, count, address };
                        for (int i = 0; i < count; i++) words.Add(Registers[(address + i) & 0xFFFF]);
                        return Reply(words);
                    case 0x0003:
                        // A waveform preset: its index, then the rate and ten time/power pairs.
                        address = WAVE_BASE_ADDR + Word(frame, 2) * MCU_WAVE_LEN;
                        Store(frame, 3, MCU_WAVE_LEN, address);
                        return Reply(new List<int> { 0x0007, 0x0000, address });
                }
            }
            catch (IndexOutOfRangeException)
            {
            }
            return null;
        }

        static int Word(byte[] frame, int index)
        {
            return frame[index * 2] << 8 | frame[index * 2 + 1];
        }

        void Store(byte[] frame, int first, int count, int address)
        {
            var words = new int[count];
            for (int i = 0; i < count; i++) words[i] = Word(frame, first + i);
            for (int i = 0; i < count; i++) Registers[(address + i) & 0xFFFF] = (ushort)words[i];
        }

        /// <summary>
        /// 5A A5, the words, then the 16-bit sum of all the words before it, header included.
        /// </summary>
        static byte[] Reply(List<int> words)
        {
            words.Insert(0, 0x5AA5);
            int sum = 0;
            foreach (int w in words) sum += w;
            words.Add(sum & 0xFFFF);
            byte[] reply = new byte[words.Count * 2];
            for (int i = 0; i < words.Count; i++)
            {
                reply[i * 2] = (byte)(words[i] >> 8);
                reply[i * 2 + 1] = (byte)words[i];
            }
            return reply;
        }

        public void Dispose()
        {
            stopped = true;
            thread.Join();
            close(slave);
            close(master);
        }

        const int O_RDWR = 2, O_NOCTTY = 0x100;
        const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
        [DllImport("libc", SetLastError = true)] static extern int read(int fd, byte[] buffer, int count);
        [DllImport("libc", SetLastError = true)] static extern int write(int fd, byte[] buffer, int count);
        [DllImport("libc")] static extern int close(int fd);
    }
}
