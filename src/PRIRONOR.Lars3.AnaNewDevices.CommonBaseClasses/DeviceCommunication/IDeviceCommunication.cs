/*
 * Contract for talking to a device: session handling, entering and leaving service mode,
 * instrument info, method execution, property access, file transfer on a chosen device file
 * system, connection checks and software updates. All methods except IsDeviceDetected return tasks
 * and take a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication
{
  public interface IDeviceCommunication
  {

    byte[] SessionId { get; }

    Task<string> OpenSession(CancellationToken cancellationToken);

    Task DisconnectAsync(CancellationToken cancellationToken);

    Task ReconnectAsync(CancellationToken cancellationToken);

    Task EnterServiceAsync(CancellationToken cancellationToken, string userName);

    Task LeaveServiceAsync(CancellationToken cancellationToken);

    Task<IInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken);

    Task<IMethod> ExecuteMethodAsync(CancellationToken cancellationToken, string method, string comment);

    Task CancelAsync(CancellationToken cancellationToken);

    Task CleanUpAsync(CancellationToken cancellationToken);

    Task<IEnumerable<string>> GetListOfProperties(CancellationToken cancellationToken);

    Task<object> GetProperty(CancellationToken cancellationToken, string propertyName);

    /// <summary>
    /// Setting takes a path while reading takes a property name; both values are untyped objects.
    /// </summary>
    Task SetProperty(CancellationToken cancellationToken, string path, object value);

    Task<IEnumerable<string>> GetListOfFiles(CancellationToken cancellationToken, DeviceFileSystem fileSystem);

    /// <summary>
    /// Push and pull share the same arguments: device file system, device-side file name and local
    /// path.
    /// </summary>
    Task PushFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath);

    Task PullFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath);

    Task DeleteFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName);

    Task PerformConnectionCheck(CancellationToken cancellationToken);

    Task StartSoftwareUpdate(CancellationToken cancellationToken, string filename);

    bool IsDeviceDetected();
  }
}
