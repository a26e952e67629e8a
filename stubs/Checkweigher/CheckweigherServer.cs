// Stand-in for the command interface of the checkweigher that parts 005 and 011 service: a TCP
// listener on the address of SimulatedCheckweigherSettings (127.0.0.1 unless set otherwise) that
// passes every received line (one JSON command, CR LF) to a SimulatedCheckweigher and sends its
// reply line back.
using System;
using System.Text;
using LineServer;

namespace CheckweigherSimulation
{
    /// <summary>
    /// Makes a <see cref="SimulatedCheckweigher"/> reachable over TCP. Several connections may be
    /// open; they share the checkweigher.
    /// </summary>
    public class CheckweigherServer : LoopbackLineServer
    {
        public CheckweigherServer(SimulatedCheckweigher checkweigher)
            : base(new UTF8Encoding(false))
        {
            Checkweigher = checkweigher ?? throw new ArgumentNullException(nameof(checkweigher));
        }

        public SimulatedCheckweigher Checkweigher { get; }

        public override string Host => Checkweigher.Settings.ListenAddress;

        protected override int ListenPort => Checkweigher.Settings.Port;

        protected override string Answer(string line, out bool closeConnection)
        {
            closeConnection = false;
            return Checkweigher.Handle(line) + "\r\n";
        }
    }
}
