using System.Collections.Generic;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Connects to a balance over LAN: a TCP connection to the host and port of its
    /// <see cref="LanSicsConfiguration"/>.
    /// </summary>
    public class LanSicsConnector : SicsConnectorBase
    {
        private readonly LanSicsConfiguration _configuration = new LanSicsConfiguration();

        public LanSicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override string Description => "Connect to a balance over LAN";

        public override bool RequiresConfiguration => true;

        public override IConfiguration Configuration => _configuration;

        protected override IEnumerable<ISerialInterface> CreateInterfaces()
        {
            if (string.IsNullOrWhiteSpace(_configuration.Host) || _configuration.Port <= 0)
            {
                yield break;
            }

            yield return new TcpInterface(_configuration.Host.Trim(), _configuration.Port);
        }
    }
}
