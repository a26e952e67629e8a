namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Whether a control message affects the workflow or the recorded data.
  /// </summary>
  public enum TypeOfControl
  {
    None,
    WorkflowControl,
    DataControl,
    // Starts the as-left part of a certificate report (written when the as-left tests open)
    ControlStart
  }
  /// <summary>
  /// Points in the as-found and as-left data recording.
  /// </summary>
  public enum TypeOfDataControl
  {
    None,
    AsFoundFinished,
    AsLeftStarted,
    AsLeftFinished,
    // Marks content of a dynamic part of a test; the part after it starts a new block
    DynamicContent,
  }
  /// <summary>
  /// Commands that steer the workflow.
  /// </summary>
  public enum TypeOfWorkflowControl
  {
    None,
    Continue,
    Suspend,
    Repeat,
    Stop,
    Error,
    // The certificate is built right away (e.g. after a checksum error of the device)
    BuildCertificate
  }
}
