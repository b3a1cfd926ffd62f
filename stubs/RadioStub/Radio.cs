// Stand-in for the radio, a device that is not rebuilt here. It opens a pseudo-terminal,
// whose slave path the program opens as its serial port, and answers the program's frames
// from a memory image of radio memory 0x000-0x3FF: a read returns the image's bytes, a write
// changes them. A frame is 0x24, a length that counts every byte after it, 0x01, the command
// and its data, then the XOR of the command and data.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace RadioStub
{
    public class Radio : IDisposable
    {
        const byte ACK = 0x06;
        const byte NACK = 0x15;
        const byte READ = 0x52;
        const byte WRITE = 0x57;
        const int O_RDWR = 2;
        const int O_NOCTTY = 0x100;
        const short POLLIN = 1;

        /// <summary>
        /// Radio memory 0x000-0x3FF, erased (0xFF) at first. The password is at 0x200-0x205.
        /// </summary>
        public byte[] Image { get; } = new byte[1024];
        /// <summary>
        /// The model text the handshake answers with; the version follows it at offset 8.
        /// </summary>
        public string Model { get; set; } = "CALDEVEX-350";
        public string Version { get; set; } = "V1.00";
        /// <summary>
        /// The path of the port the program opens.
        /// </summary>
        public string PortName { get; }
        /// <summary>
        /// Raised after each block written into the image.
        /// </summary>
        public event Action Written;

        private readonly int master;
        private readonly int slave;
        private readonly Thread thread;
        private volatile bool running = true;
        private bool keyOk = false;

        public Radio()
        {
            for (int i = 0; i < Image.Length; i++)
            {
                Image[i] = 0xFF;
            }
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new InvalidOperationException("no pseudo-terminal");
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
            // Kept open, so that the master side does not hang up while the program's port is
            // closed, and set raw, so that nothing is echoed before the program opens it.
            slave = open(PortName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        private void Run()
        {
            byte[] frame = new byte[260];
            int count = 0;
            byte[] buf = new byte[512];
            PollFd[] fds = { new PollFd { fd = master, events = POLLIN } };
            while (running)
            {
                if (poll(fds, (UIntPtr)1, 100) <= 0)
                {
                    continue;
                }
                int n = (int)read(master, buf, (IntPtr)buf.Length);
                for (int i = 0; i < n; i++)
                {
                    if (count == 0 && buf[i] != 0x24)
                    {
                        continue;
                    }
                    frame[count++] = buf[i];
                    if (count >= 4 && count == frame[1] + 2)
                    {
                        Answer(frame, count);
                        count = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Answers one whole frame. Its body, frame bytes 3 up to the checksum, is the command
        /// and its data.
        /// </summary>
        private void Answer(byte[] frame, int count)
        {
            int len = count - 4;
            byte[] body = new byte[len];
            Array.Copy(frame, 3, body, 0, len);
            if (len == 0 || Xor(body) != frame[count - 1])
            {
                Send(NACK);
                return;
            }
            byte cmd = body[0];
            string text = Encoding.ASCII.GetString(body, 1, len - 1);
            if (cmd == 0x02 && text == "CONNECT\x02")
            {
                keyOk = false;
                Send(Encoding.ASCII.GetBytes(Model.PadRight(8, '\0') + Version));
            }
            else if ((cmd == READ || cmd == WRITE) && text == "END")
            {
                Send(keyOk ? ACK : NACK);
                keyOk = false;
            }
            else if ((cmd == READ || cmd == WRITE) && len == 7)
            {
                keyOk = KeyMatches(body);
                Send(keyOk ? ACK : NACK);
            }
            else if (keyOk && cmd == READ && len == 4)
            {
                int addr = (body[1] << 8) | body[2];
                byte[] reply = new byte[4 + body[3]];
                Array.Copy(body, reply, 4);
                for (int i = 0; i < body[3]; i++)
                {
                    reply[4 + i] = addr + i < Image.Length ? Image[addr + i] : (byte)0xFF;
                }
                Send(reply);
            }
            else if (keyOk && cmd == WRITE && len > 4 && len == 4 + body[3])
            {
                int addr = (body[1] << 8) | body[2];
                for (int i = 0; i < body[3] && addr + i < Image.Length; i++)
                {
                    Image[addr + i] = body[4 + i];
                }
                Written?.Invoke();
                Send(ACK);
            }
            else
            {
                Send(NACK);
            }
        }

        /// <summary>
        /// The six key bytes must equal the password bytes, unless the image holds none.
        /// </summary>
        private bool KeyMatches(byte[] body)
        {
            bool allZero = true;
            bool allErased = true;
            bool same = true;
            for (int i = 0; i < 6; i++)
            {
                byte b = Image[0x200 + i];
                allZero &= b == 0x00;
                allErased &= b == 0xFF;
                same &= b == body[1 + i];
            }
            return same || allZero || allErased;
        }

        private void Send(params byte[] body)
        {
            byte[] frame = new byte[body.Length + 4];
            frame[0] = 0x24;
            frame[1] = (byte)(body.Length + 2);
            frame[2] = 0x01;
            Array.Copy(body, 0, frame, 3, body.Length);
            frame[frame.Length - 1] = Xor(body);
            write(master, frame, (IntPtr)frame.Length);
        }

        private static byte Xor(byte[] data)
        {
            byte x = 0;
            foreach (byte b in data)
            {
                x ^= b;
            }
            return x;
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            close(slave);
            close(master);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern int poll([In, Out] PollFd[] fds, UIntPtr nfds, int timeout);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
    }
}
