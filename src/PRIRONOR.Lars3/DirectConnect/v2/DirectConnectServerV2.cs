using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.DirectConnect.v2
{
  /// <summary>
  /// The direct connect server in the program's process: the calibration program's requests
  /// (<see cref="CallAsync{T}" />) run on the started service. One server is shared in a device's
  /// container.
  /// </summary>
  public class DirectConnectServerV2 : IDirectConnectServerV2, ISharedExtension
  {
    private readonly object _lock = new object();
    private IDirectConnectServiceV2 _service;
    private TaskCompletionSource<object> _fault = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// The started service; null while none is started.
    /// </summary>
    public IDirectConnectServiceV2 Service
    {
      get
      {
        lock (_lock)
          return _service;
      }
    }

    /// <inheritdoc />
    public void StartService(IDirectConnectServiceV2 service)
    {
      if (service == null)
        throw new ArgumentNullException(nameof(service));

      lock (_lock)
        _service = service;
    }

    /// <inheritdoc />
    public void StopService(IDirectConnectServiceV2 service)
    {
      lock (_lock)
      {
        if (_service == service)
          _service = null;
      }
    }

    /// <inheritdoc />
    public void SendFaultException(string reason)
    {
      TaskCompletionSource<object> fault;
      lock (_lock)
      {
        fault = _fault;
        _fault = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
      }
      fault.TrySetException(new FaultException(reason));
    }

    /// <summary>
    /// A request of the calibration program. Without a started service it is refused; a request
    /// still running when <see cref="SendFaultException" /> is called gets that fault.
    /// </summary>
    public async Task<T> CallAsync<T>(Func<IDirectConnectServiceV2, Task<T>> request)
    {
      IDirectConnectServiceV2 service;
      Task fault;
      lock (_lock)
      {
        service = _service;
        fault = _fault.Task;
      }
      if (service == null)
        throw new FaultException("No direct connect service is started");

      var answer = request(service);
      if (await Task.WhenAny(answer, fault) == fault)
        await fault;
      return await answer;
    }
  }
}
