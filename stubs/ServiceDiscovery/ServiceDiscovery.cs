// Stand-in for the maker's ServiceDiscovery library (announcing the tool's service to instruments on the
// network), written from this program's calls; not the library. The program only asks whether it advertises
// and stops it; nothing here sends on the network.
namespace ServiceDiscovery
{
    /// <summary>
    /// Announces the tool's service so that instruments can find it.
    /// </summary>
    public class ServiceDiscovery
    {
        private readonly object _sync = new object();
        private bool _isAdvertise;

        /// <summary>True while the service is announced.</summary>
        public bool IsAdvertise
        {
            get { lock (_sync) return _isAdvertise; }
        }

        /// <summary>Ends the announcement.</summary>
        public void Stop()
        {
            lock (_sync)
                _isAdvertise = false;
        }
    }
}
