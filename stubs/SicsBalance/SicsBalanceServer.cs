// Stand-in for the LAN interface of a laboratory balance with the SICS text interface: a TCP
// listener on the address of SimulatedBalanceSettings (127.0.0.1 unless set otherwise) that passes
// every received line to a SimulatedBalance and sends its reply lines back (CR LF).
using System;
using System.Text;
using LineServer;

namespace SicsBalance
{
    /// <summary>
    /// Makes a <see cref="SimulatedBalance"/> reachable over TCP. Several connections may be open;
    /// they share the balance.
    /// </summary>
    public class SicsBalanceServer : LoopbackLineServer
    {
        public SicsBalanceServer(SimulatedBalance balance)
            : base(Encoding.ASCII)
        {
            Balance = balance ?? throw new ArgumentNullException(nameof(balance));
        }

        public SimulatedBalance Balance { get; }

        public override string Host => Balance.Settings.ListenAddress;

        protected override int ListenPort => Balance.Settings.Port;

        protected override string Answer(string line, out bool closeConnection)
        {
            var reply = Balance.Handle(line);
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
