/*
 * Reads Juno balance statistics over the SICS client by sending fixed command strings and parsing
 * the replies. The key-press count falls back to a second command when the first one is rejected.
 * The counter list is parsed into JunoCounter objects, which JunoBalanceState.UpdateState sorts
 * into its display fields.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using Sics;
    using Sics.Balance;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class BalanceStatistics : Sics.Balance.BalanceStatistics, PRIRONOR.Lars3.Balance.IBalanceStatistics
    {
        public BalanceStatistics(ISicsClient sicsClient) : base(sicsClient)
        {
        }

        public async Task<string> GetTotalNumberOfLftKeyPressesAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await new SingleStringReadCommand(SicsClient, "I33").ExecuteAsync(cancellationToken, true);
            }
            catch (SyntaxErrorException)
            {
                // A SyntaxErrorException from the first command triggers this second command.
                // Errors from the second command reach the caller.
                return await new SingleStringReadCommand(SicsClient, "XP0323").ExecuteAsync(cancellationToken, true);
            }
        }
        public async Task<IEnumerable<JunoCounter>> GetCountersAsync(CancellationToken cancellationToken)
        {
            var result = new List<JunoCounter>();
            await new ListReadCommand(SicsClient, item =>
            {
                // A row with four fields becomes a counter. Any other row is skipped if its first
                // field is "A"; otherwise it rejects the whole reply with
                // ResponseParsingException.
                if (item.Count != 4 && item[0] != "A")
                {
                    throw new ResponseParsingException();
                }
                if (item.Count == 4)
                {
                    // Field 1 must parse as an int and is cast to StatisticsName without a range
                    // check, so "5" gives (StatisticsName)5.
                    result.Add(new JunoCounter() { Name = (StatisticsName)int.Parse(item[1]), Index = item[2], DataParameter = item[3] });
                }
            }, "XM0071").ExecuteAsync(cancellationToken, true);
            return result;
        }
    }
}
