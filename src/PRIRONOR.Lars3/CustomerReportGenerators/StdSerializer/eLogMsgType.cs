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
    Error,

    // Names the serializers use for the same categories
    INFO = Info,
    WARNING = Warning,
    ERROR = Error,
    warning = Warning,
    error = Error
  }
}
