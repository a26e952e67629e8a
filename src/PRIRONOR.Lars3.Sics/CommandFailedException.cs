using System;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// The balance answered a command with a failure status, e.g. "Z I" (cannot be carried out
    /// now) or "XM1072 L" (wrong parameter). <see cref="Response"/> holds the reply.
    /// </summary>
    [Serializable]
    public class CommandFailedException : Exception
    {
        public CommandFailedException(Response response, string message)
            : base(message)
        {
            Response = response;
        }

        public Response Response { get; }
    }
}
