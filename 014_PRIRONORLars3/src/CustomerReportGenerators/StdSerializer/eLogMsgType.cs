namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
  /// <summary>
  /// Categories of log messages.
  /// </summary>
  public enum eLogMsgType
  {
    Info,
    ExcludeInfo,
    Warning,
    Error
  }
}
