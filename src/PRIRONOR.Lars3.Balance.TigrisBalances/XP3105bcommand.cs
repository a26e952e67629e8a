/*
 * SICS command XP3105 that finishes when the first response field is "A" or "B" and turns any
 * other status into a CommandFailedException.
 */
using System.Linq;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
  public class XP3105bcommand : SicsCommand
  {
    public XP3105bcommand(ISicsClient sicsClient) : base(sicsClient, "XP3105", (string) null)
    {
    }

    protected override State OnNewResponse(Response response)
    {
      switch (response.Data.First())
      {
        case "A":
        case "B":
          return State.Finished;
        case "I":
          ThrowCommandFailedException(response);
          break;
        case "L":
          ThrowCommandFailedException(response);
          break;
        default:
          ThrowCommandFailedException(response);
          break;
      }
      return State.Finished;
    }

    /// <summary>
    /// Picks the message by field count: ["I"] gives "Command failed with status I", ["L","x"]
    /// gives "x", and ["L","x","y"] gives "y".
    /// </summary>
    private static void ThrowCommandFailedException(Response response)
    {
      if (response.Data.Count < 2)
      {
        throw new CommandFailedException(response, "Command failed with status " + response.Data.First());
      }
      if (response.Data.Count > 2)
      {
        throw new CommandFailedException(response, response.Data[2]);
      }
      throw new CommandFailedException(response, response.Data[1]);
    }
  }
}
