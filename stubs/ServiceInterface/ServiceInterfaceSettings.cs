// Stand-in for the maker's ServiceInterface library: the setting that keeps the stand-in on this machine.
// The program names the address its server opens ("prpc:0.0.0.0:50051"); the stand-in listens on the address
// given here instead, so no run or test opens or reaches another address than loopback.
using System.Net;

namespace ServiceInterface
{
    /// <summary>
    /// Where <see cref="Device.Connect"/> opens its server for an instrument to dial into.
    /// </summary>
    public static class ServiceInterfaceSettings
    {
        /// <summary>The address listened on, whatever address the caller names. Loopback by default.</summary>
        public static IPAddress ListenAddress { get; set; } = IPAddress.Loopback;

        /// <summary>A port used instead of the one the caller names; null keeps the caller's port.</summary>
        public static int? PortOverride { get; set; }
    }
}
