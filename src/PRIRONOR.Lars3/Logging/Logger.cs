using System;
using log4net;

namespace PRIRONOR.Lars3.Logging
{
  /// <summary>
  /// Writes to the log4net log named "PRIRONOR.Lars3".
  /// </summary>
  public class Logger : ILogger
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof(Logger).Assembly, "PRIRONOR.Lars3");

    public void Debug(object message, Exception exception = null) => Log.Debug(message, exception);

    public void Info(object message, Exception exception = null) => Log.Info(message, exception);

    public void Warn(object message, Exception exception = null) => Log.Warn(message, exception);

    public void Error(object message, Exception exception = null) => Log.Error(message, exception);
  }

  /// <summary>
  /// Hands out the program's logger.
  /// </summary>
  public static class LoggerLocator
  {
    public static ILogger GetLogger() => new Logger();
  }
}
