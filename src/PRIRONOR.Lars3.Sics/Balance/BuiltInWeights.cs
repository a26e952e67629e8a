using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// The built-in (internal) weights of a balance: XP0327 reads how many there are, XP0328 puts
    /// them on the load cell (0 none, 1 the first, 2 the second, 3 all).
    /// </summary>
    public class BuiltInWeights : IBuiltInWeights, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private int? _numberOfWeights;

        public BuiltInWeights(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Known once the number of weights has been read.
        /// </summary>
        public virtual bool HasBuiltInWeights
        {
            get
            {
                if (_numberOfWeights == null)
                {
                    throw new InvalidOperationException("The number of built-in weights has not been read yet.");
                }

                return _numberOfWeights > 0;
            }
        }

        public async Task<int> GetNumberOfWeights(CancellationToken cancellationToken)
        {
            _numberOfWeights = await new SingleIntReadCommand(_sicsClient, "XP0327").ExecuteAsync(cancellationToken);
            return _numberOfWeights.Value;
        }

        public Task ApplyWeight(CancellationToken cancellationToken, BuiltInWeight builtInWeight)
        {
            int position;
            switch (builtInWeight)
            {
                case BuiltInWeight.None:
                    position = 0;
                    break;
                case BuiltInWeight.First:
                    position = 1;
                    break;
                case BuiltInWeight.Second:
                    position = 2;
                    break;
                case BuiltInWeight.All:
                    position = 3;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(builtInWeight), builtInWeight, null);
            }

            // Moving the weights takes a while.
            return new StatusCommand(_sicsClient, "XP0328") { TimeoutMs = 60000 }.AddArgument(position).ExecuteAsync(cancellationToken);
        }
    }
}
