using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity.General;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// Reads block 7 of the XP1700 settings ("XP1700 7" answered by "XP1700 A 7 value"): the
    /// linearity adjustment method the balance is set up for.
    /// </summary>
    public class Xp1700Command : IXp1700Command, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public Xp1700Command(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        public int Block7Setting { get; private set; }

        public async Task GetXp1700SettingBlock7(CancellationToken cancellationToken)
        {
            Block7Setting = await new SingleReadCommand<int>(_sicsClient, ParseBlock, "XP1700")
                .AddArgument(7)
                .ExecuteAsync(cancellationToken);
        }

        private static int ParseBlock(IReadOnlyList<string> data)
        {
            if (data.Count != 3 || data[1] != "7")
            {
                throw new ResponseParsingException();
            }

            return int.Parse(data[2], CultureInfo.InvariantCulture);
        }
    }
}
