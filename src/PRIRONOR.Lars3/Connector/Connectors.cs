using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DeviceInfo;
using System.Collections;
using System.Timers;

namespace PRIRONOR.Lars3.Connector
{
  /// <summary>
  /// An open connection to a device. Failures after the connection is established are reported
  /// through ConnectionFailed.
  /// </summary>
  public interface IConnection : IDisposable
  {
    event EventHandler ConnectionFailed;

    DeviceIdentification DeviceIdentification { get; }

    Task CloseAsync(CancellationToken cancellationToken);
  }


  public interface IConnector
  {
    string Name { get; }

    string Description { get; }

    bool RequiresConfiguration { get; }

    /// <summary>
    /// Some connectors (e.g. bluetooth) need communication to identify a device
    /// To automatically find a device it's required to enumerate all devices 
    /// </summary>
    bool RequiresCommunicationForEnumeration { get; }

    IConfiguration Configuration { get; }

    /// <summary>
    /// Searches for a device that matches one of the given device infos. The cancellation token
    /// stops the search.
    /// </summary>
    Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos);
  }
}
