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
    Finished,
    /// <summary>
    /// The value was read and waits to be changed by the user.
    /// </summary>
    AwaitingUserModification,
    /// <summary>
    /// The main content (the value) is being edited.
    /// </summary>
    EditingMainContentRunning,
    /// <summary>
    /// Reading the value from the device failed.
    /// </summary>
    Failed
  }
}
