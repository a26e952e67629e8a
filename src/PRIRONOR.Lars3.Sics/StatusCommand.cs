using System.Collections.Generic;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// A command that is done with an "A" reply. "B" lines are interim; any other status fails
    /// the command with a CommandFailedException that carries the reply.
    /// </summary>
    public class StatusCommand : SicsCommand
    {
        public StatusCommand(ISicsClient sicsClient, string requestCode, string responseCode = null)
            : base(sicsClient, requestCode, responseCode)
        {
        }

        public StatusCommand(ISicsClient sicsClient, string requestCode, IEnumerable<string> responseCodes)
            : base(sicsClient, requestCode, responseCodes)
        {
        }

        protected override State OnNewResponse(Response response)
        {
            if (response.Data.Count < 1)
            {
                throw new ResponseParsingException();
            }

            switch (response.Data[0])
            {
                case "A":
                    return State.Finished;
                case "B":
                    return State.WaitForNewResponse;
                default:
                    throw new CommandFailedException(response, "Command " + RequestCode + " failed with status " + response.Data[0]);
            }
        }
    }
}
