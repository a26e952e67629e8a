namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Whether a control message affects the workflow or the recorded data.
  /// </summary>
  public enum TypeOfControl
  {
    None,
    WorkflowControl,
    DataControl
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
    Error
  }
}
