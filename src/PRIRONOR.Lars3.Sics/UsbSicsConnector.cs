using System.Collections.Generic;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Connects to a balance on its USB port (a virtual serial port).
    /// </summary>
    public class UsbSicsConnector : SerialSicsConnector
    {
        public UsbSicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override string Description => "Connect to a balance over USB";

        protected override IEnumerable<string> PortNames()
        {
            return UsbPortNames();
        }
    }
}
