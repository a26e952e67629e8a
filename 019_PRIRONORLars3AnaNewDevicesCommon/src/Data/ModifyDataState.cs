namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  /// <summary>
  /// Activity states for editing data.
  /// </summary>
  public enum ModifyDataState
  {
    Initializing,
    Editing,
    ReadyToReset,
    Loading,
    Error,
    Finished
  }
}
