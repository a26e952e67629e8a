/*
 * Reads every I14 list from the instrument by asking for index 0, 1, 2 and so on until it answers
 * "L", and returns one string list per index. Results are gathered in a static list shared by all
 * instances. A static one-slot semaphore lets only one refill run at a time, and callers get a
 * copy of the outer list.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Ana
{
    public class I14Reader
    {
        private static readonly List<List<string>> _allI14Data = new List<List<string>>();
        private static readonly SemaphoreSlim _allI14DataLock = new SemaphoreSlim(1, 1);
        public async Task<List<List<string>>> GetAllBalanceInfo(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            // The wait sits outside the try, so a cancelled wait never releases a slot it did not
            // take.
            await _allI14DataLock.WaitAsync(cancellationToken);
            try
            {
                await CollectAllI14Data(sicsClient, cancellationToken);
                // A new outer list is returned, so a later refill's Clear does not empty what the
                // caller holds.
                return new List<List<string>>(_allI14Data);
            }
            finally
            {
                _allI14DataLock.Release();
            }
        }

        private async Task CollectAllI14Data(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            bool isIndexOk = true;
            int index = 0;

            // Other failures leave only the lists read before them.
            _allI14Data.Clear();

            while (isIndexOk)
            {
                try
                {
                    var value = await GetParameterListAsync(index, sicsClient, cancellationToken);
                    // add new I14 data to list
                    _allI14Data.Add(value);
                    // For example, if indexes 0 to 2 succeed and 3 answers "L", three lists are
                    // kept.
                    index++;
                }
                catch (CommandFailedException e) when (e.Response.Data[0] == "L")
                {
                    // The instrument answers the index after its last one with "L" (wrong
                    // parameter); any other failure goes to the caller.
                    isIndexOk = false;
                }
            }
        }


        private async Task<List<string>> GetParameterListAsync(int argument, ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            List<string> listString = new List<string>();

            await new ListReadCommand
                (
                    sicsClient,
                    itemData =>
                    {
                        // Each item must have exactly four fields, and only the fourth is kept, in
                        // response order.
                        if (itemData.Count != 4)
                        {
                            throw new ResponseParsingException();
                        }
                        listString.Add(itemData[3]);
                    },
                    "I14",
                    null
                )
                .AddArgument(argument)
                .ExecuteAsync(cancellationToken, true, false);

            return listString;
        }

    }
}
