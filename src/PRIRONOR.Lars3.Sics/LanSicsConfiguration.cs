using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Where the LAN balance listens: host name or IP address and the TCP port of its SICS
    /// interface. Both are entered by the user; nothing is preset.
    /// </summary>
    public class LanSicsConfiguration : ObservableObject, IConfiguration
    {
        private string _host = string.Empty;
        private int _port;

        public string Host
        {
            get { return _host; }
            set
            {
                _host = value ?? string.Empty;
                RaisePropertyChanged(nameof(Host));
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                RaisePropertyChanged(nameof(Port));
            }
        }
    }
}
