using System;

namespace PRIRONOR.Lars3.Logging
{
  /// <summary>
  /// The program's log: messages by level, with an optional exception.
  /// </summary>
  public interface ILogger
  {
    void Debug(object message, Exception exception = null);

    void Info(object message, Exception exception = null);

    void Warn(object message, Exception exception = null);

    void Error(object message, Exception exception = null);
  }
}
