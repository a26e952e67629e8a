// Stand-in for the LAN interface of the Ql3 pump module (the pressure pump peripheral of part 009):
// a TCP listener on the address of Ql3PumpSettings (127.0.0.1 unless set otherwise) that passes
// every received SICS line to a SimulatedQl3Pump and sends its reply lines back (CR LF).
using System;
using System.Text;
using LineServer;

namespace Ql3Pump
{
    /// <summary>
    /// Makes a <see cref="SimulatedQl3Pump"/> reachable over TCP. Several connections may be open;
    /// they share the pump.
    /// </summary>
    public class Ql3PumpServer : LoopbackLineServer
    {
        public Ql3PumpServer(SimulatedQl3Pump pump)
            : base(Encoding.ASCII)
        {
            Pump = pump ?? throw new ArgumentNullException(nameof(pump));
        }

        public SimulatedQl3Pump Pump { get; }

        public override string Host => Pump.Settings.ListenAddress;

        protected override int ListenPort => Pump.Settings.Port;

        protected override string Answer(string line, out bool closeConnection)
        {
            var reply = Pump.Handle(line);
            var text = new StringBuilder();
            foreach (var replyLine in reply.Lines)
            {
                text.Append(replyLine).Append("\r\n");
            }

            closeConnection = reply.CloseConnection;
            return text.ToString();
        }
    }
}
