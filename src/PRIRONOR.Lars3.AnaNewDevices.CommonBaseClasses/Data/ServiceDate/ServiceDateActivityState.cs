namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate
{
  /// <summary>
  /// States of the service date activity.
  /// </summary>
  public enum ServiceDateActivityState
  {
    LoadDateState,
    ReadyState,
    IdleState,
    ErrorState,
    /// <summary>
    /// Reading the dates from the device failed.
    /// </summary>
    Error,
    /// <summary>
    /// The dates were written to the device.
    /// </summary>
    Finished
  }
}
