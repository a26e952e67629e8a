using System;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Published when an activity failed; the shell shows the exception message.
  /// </summary>
  public class ErrorEvent : IEvent
  {
    public bool IsCanceled { get; set; }

    public Exception RelatedException { get; set; }
  }

  /// <summary>
  /// Published when an activity needs a device connection. A subscriber sets IsCanceled when the
  /// user gives up reconnecting; otherwise the step is tried again.
  /// </summary>
  public class ConnectionRequiredEvent : IEvent
  {
    public bool IsCanceled { get; set; }
  }

  /// <summary>
  /// Published when the device changes a state the shell shows next to the connection status; a
  /// null DeviceState clears it.
  /// </summary>
  public class DeviceStateInfoEvent : IEvent
  {
    public bool IsCanceled { get; set; }

    public string DeviceState { get; set; }
  }

  /// <summary>
  /// Published when a connection attempt failed for want of a driver. Type names the driver; a
  /// non-empty Description or InstallerPath replaces the driver's own.
  /// </summary>
  public class MissingDriverEvent : IEvent
  {
    public bool IsCanceled { get; set; }

    public string Type { get; set; }

    public string Description { get; set; }

    public string InstallerPath { get; set; }
  }

  /// <summary>
  /// Published to make the shell cancel the running executable.
  /// </summary>
  public class CancelActivityEvent : IEvent
  {
    public bool IsCanceled { get; set; }
  }
}
