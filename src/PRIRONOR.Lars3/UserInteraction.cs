namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Something a device asks the user at an interaction trigger. The shell shows it as a
  /// notification; a UserConfirmation may be accepted or declined.
  /// </summary>
  public class UserInteraction
  {
    public string Title { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// The remarks the user entered in the dialog, copied here before the interaction runs.
    /// </summary>
    public string Remarks { get; set; }

    public bool AllowsRemarks { get; set; }

    public bool AllowsRetry { get; set; }
  }

  /// <summary>
  /// An interaction the user accepts or declines; the device executes it only when accepted.
  /// </summary>
  public class UserConfirmation : UserInteraction
  {
  }
}
