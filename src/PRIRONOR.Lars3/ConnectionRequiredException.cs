using System;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Thrown by an activity step that cannot run without a connected device. The executor then
  /// publishes a ConnectionRequiredEvent and repeats the step unless the event is canceled.
  /// </summary>
  [Serializable]
  public class ConnectionRequiredException : Exception
  {
    public ConnectionRequiredException()
      : base("")
    {
    }
  }
}
