namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// The status mark shown beside an item of a list (a module, a test step, a setting).
  /// </summary>
  public enum ItemStatus
  {
    Unknown, NotStarted, NotRun, Neutral, Ok, Pass, Passed, Warning, Inconsistent, Cannot, Bad, NotOk, Fail, Failed, Error
  }
}
