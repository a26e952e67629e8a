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
    ErrorState
  }
}
