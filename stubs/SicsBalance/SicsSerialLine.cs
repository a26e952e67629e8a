// Stand-in for the serial port (RS232) of a laboratory balance with the SICS text interface: a
// pseudo terminal whose other end the program opens as its serial port (PortName); every line it
// sends (CR or LF ends it) goes to the SimulatedBalance, its reply lines come back (CR LF).
// Pseudo terminals are a Unix feature: on Windows there is no such port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace SicsBalance
{
    /// <summary>
    /// Makes a <see cref="SimulatedBalance"/> reachable on a serial port of its own.
    /// </summary>
    public sealed class SicsSerialLine : IDisposable
    {
        private const int OpenReadWrite = 2;
        private const int NoControllingTerminal = 0x100;

        private readonly FileStream _terminal;
        private readonly Thread _reader;
        private readonly List<string> _receivedLines = new List<string>();

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        public SicsSerialLine(SimulatedBalance balance)
        {
            Balance = balance ?? throw new ArgumentNullException(nameof(balance));
            int fd = posix_openpt(OpenReadWrite | NoControllingTerminal);
            if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0)
            {
                throw new IOException("No pseudo terminal for the serial line (error " + Marshal.GetLastWin32Error() + ")");
            }

            PortName = Marshal.PtrToStringAnsi(ptsname(fd));
            _terminal = new FileStream(new SafeFileHandle((IntPtr)fd, true), FileAccess.ReadWrite, 1);
            _reader = new Thread(Serve) { IsBackground = true, Name = "SICS serial line " + PortName };
            _reader.Start();
        }

        public SimulatedBalance Balance { get; }

        /// <summary>
        /// The device name the program opens as its serial port, e.g. "/dev/pts/3".
        /// </summary>
        public string PortName { get; }

        /// <summary>
        /// Every line received on this port, in order.
        /// </summary>
        public IReadOnlyList<string> ReceivedLines
        {
            get { lock (_receivedLines) return _receivedLines.ToList(); }
        }

        private void Serve()
        {
            var line = new StringBuilder();
            var buffer = new byte[256];
            try
            {
                int count;
                while ((count = _terminal.Read(buffer, 0, buffer.Length)) > 0)
                {
                    foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                    {
                        if (c != '\r' && c != '\n')
                        {
                            line.Append(c);
                            continue;
                        }

                        if (line.ToString().Trim().Length > 0)
                        {
                            lock (_receivedLines)
                            {
                                _receivedLines.Add(line.ToString());
                            }

                            var reply = new StringBuilder();
                            foreach (var replyLine in Balance.Handle(line.ToString()).Lines)
                            {
                                reply.Append(replyLine).Append("\r\n");
                            }

                            var bytes = Encoding.ASCII.GetBytes(reply.ToString());
                            _terminal.Write(bytes, 0, bytes.Length);
                            _terminal.Flush();
                        }

                        line.Clear();
                    }
                }
            }
            catch (IOException)
            {
                // The port was closed by the program (the terminal reports an I/O error) or by Dispose.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _terminal.Dispose();
        }
    }
}
