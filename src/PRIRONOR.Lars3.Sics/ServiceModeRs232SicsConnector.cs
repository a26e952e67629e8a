using System.Collections.Generic;
using System.IO.Ports;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Connects to a balance whose RS232 port runs the fixed service setting (9600 baud, no
    /// handshake); after a reconnect the balance has to be put into service mode again.
    /// </summary>
    public class ServiceModeRs232SicsConnector : SerialSicsConnector
    {
        public ServiceModeRs232SicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override string Description => "Connect to a balance in service mode over RS232";

        protected override Handshake Handshake => Handshake.None;

        protected override bool RequiresActivateServiceModeForReconnect => true;

        protected override IEnumerable<string> PortNames()
        {
            return Rs232PortNames();
        }
    }
}
