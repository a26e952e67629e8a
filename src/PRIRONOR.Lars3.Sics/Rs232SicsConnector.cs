using System.Collections.Generic;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Connects to a balance on an RS232 port at 9600 baud, 8 data bits, no parity, XON/XOFF.
    /// </summary>
    public class Rs232SicsConnector : SerialSicsConnector
    {
        public Rs232SicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override string Description => "Connect to a balance over RS232 (9600 baud)";

        protected override IEnumerable<string> PortNames()
        {
            return Rs232PortNames();
        }
    }
}
