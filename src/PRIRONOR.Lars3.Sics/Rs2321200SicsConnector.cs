using System.Collections.Generic;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Connects to a balance on an RS232 port set to 1200 baud.
    /// </summary>
    public class Rs2321200SicsConnector : SerialSicsConnector
    {
        public Rs2321200SicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override string Description => "Connect to a balance over RS232 (1200 baud)";

        protected override int Baudrate => 1200;

        protected override IEnumerable<string> PortNames()
        {
            return Rs232PortNames();
        }
    }
}
