using System.Collections.Generic;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Lifecycle states of the core, covering device discovery, loading, connection and shutdown.
  /// </summary>
  public enum CoreState
  {
    Uninitialized,
    Initialized,
    Ready,
    ScanningForDevice,
    LoadingDevice,
    IdentifyingDevice,
    UnloadingDevice,
    Connected,
    Disconnecting,
    Connecting,
    Disconnected,
    Shutdowned,
    ReadyToShow,
    Error
  }

  /// <summary>
  /// Points at which a device may ask the user to take an action.
  /// </summary>
  public enum InteractionTrigger
  {
    Connected,
    Disconnecting
  }

  /// <summary>
  /// Central service for connecting to a device and activating activities, executables and tools.
  /// </summary>
  public interface ICore
  {

    event EventHandler CoreStateChanged;

    CoreState CoreState { get; }

    IEnumerable<IConnector> Connectors { get; }

    IEnumerable<IToolInfo> ToolInfos { get; }

    IConnection Connection { get; }

    IDsmSession Session { get; }

    IContext Context { get; }

    IDeviceInfo DefaultDeviceInfo { get; }

    /// <summary>
    /// this property is set by the lars OLX, if the device requires the Service Mode to reconnect after switching e.g. from 
    /// transporting mode to service mode or on RFID scale after writing the system number
    /// this property is used by the SerialAdaptor to decide, wheter or not the service mode should be reactivated after reconnection
    /// </summary>
    bool IsDeviceRequiresActivateServiceModeForReconnect { get; }

    /// <summary>
    /// Decides whether a device from the device database can be serviced by this tool.
    /// </summary>
    bool IsSupportedDevice(IDsmDevice device);

    string GetActivityDisplayName(Type type);

    string GetActivityDisplayName(string fullTypeName);

    /// <summary>
    /// Activities, executables and tools are addressed by their type name as a string.
    /// </summary>
    Task ActivateActivityAsync(string activityType);

    Task ActivateExecutableAsync(string executableType);

    Task StartToolAsync(string toolType);
    
    void StopTool(string toolType);

    void LoadDeviceOffline();

    void RefreshCoreState();

    void SetMenuVisibility(bool isVisible);

    bool GetMenuVisibility();

    Activity.IActivity GetActActivity();

    /// <summary>
    /// Connects using the available connectors. The overload below restricts the search to a single
    /// connector.
    /// </summary>
    Task ConnectAsync(CancellationToken cancellationToken);

    Task ConnectAsync(CancellationToken cancellationToken, IConnector connector);

    Task ReconnectAsync(CancellationToken cancellationToken);

    Task DisconnectAsync(CancellationToken cancellationToken);

    Task UnloadDeviceAsync(CancellationToken cancellationToken);

    void UpdateCoreState();
  }

  /// <summary>
  /// Keys used in the additional-info dictionaries of the context.
  /// </summary>
  public static class AdditionalInfoIdList
  {
    public const string HasDoorKeys = "HasDoorKeys";
    public const string HasTopDoor = "HasTopDoor";
    public const string InternalWeightCount = "InternalWeightCount";

  }
}
