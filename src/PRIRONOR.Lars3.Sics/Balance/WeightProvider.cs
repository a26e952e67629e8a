using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Reads the current weight of a SICS balance: SIU (value in the display unit, immediately)
    /// unless a balance family reads it otherwise.
    /// </summary>
    public class WeightProvider : IWeightProvider, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public WeightProvider(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        protected ISicsClient SicsClient => _sicsClient;

        public virtual Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return new WeightCommand(_sicsClient).ReadWeight(cancellationToken);
        }

        public virtual Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken, int timeout)
        {
            return new WeightCommand(_sicsClient) { TimeoutMs = timeout }.ReadWeight(cancellationToken);
        }

        /// <summary>
        /// Reads the weight with SI (immediately, stable or not). Without response codes the
        /// reply is expected as "S" or "SI"; a timeout of -1 waits without limit.
        /// </summary>
        public Task<IWeightSample> GetCurrentSiWeight(CancellationToken cancellationToken, int timeout, params string[] responseCodes)
        {
            var codes = responseCodes != null && responseCodes.Length > 0 ? responseCodes : new[] { "S", "SI" };
            return new WeightCommand(_sicsClient, "SI", codes) { TimeoutMs = timeout }.ReadWeight(cancellationToken);
        }

        /// <summary>
        /// Waits for the next stable weight (S).
        /// </summary>
        public Task<IWeightSample> GetStableWeight(CancellationToken cancellationToken)
        {
            return new WeightCommand(_sicsClient, "S", new[] { "S" }).ReadWeight(cancellationToken);
        }

        /// <summary>
        /// The units the user may select on the balance (XP0320: bitset of unit ids, factory unit).
        /// </summary>
        public Task<IEnumerable<Unit>> GetSelectableUnits(CancellationToken cancellationToken)
        {
            return new SingleReadCommand<IEnumerable<Unit>>(_sicsClient, data =>
            {
                uint bitset;
                if (data.Count != 3 || !uint.TryParse(data[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out bitset))
                {
                    throw new ResponseParsingException();
                }

                return Converter.UnitsFromBitset(bitset);
            }, "XP0320").ExecuteAsync(cancellationToken);
        }
    }
}
