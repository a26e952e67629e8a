/*
 * Determines once whether the balance has built-in weights and caches the answer in a nullable
 * field. A weight count above zero means yes; if that query is unsupported, a successful WS
 * command also means yes and a second syntax error means no. Other exceptions propagate and leave
 * the cache empty, so the next call queries again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class BuiltInWeights : Sics.Balance.BuiltInWeights, IBuiltInWeights
    {
        private readonly ISicsClient _sicsProcessor;
        private bool? _hasBuiltInWeights;

        public BuiltInWeights(ISicsClient sicsProcessor) : base(sicsProcessor)
        {
            if (sicsProcessor == null) throw new ArgumentNullException("sicsProcessor");
            _sicsProcessor = sicsProcessor;
        }

        public async Task<bool> GetIfHasBuiltInWeights(CancellationToken cancellationToken)
        {
            if (_hasBuiltInWeights == null)
            {
                try
                {
                    int numberOfBuiltInWeights = await GetNumberOfWeights(cancellationToken);
                    _hasBuiltInWeights = (numberOfBuiltInWeights > 0);
                }
                catch (SyntaxErrorException)
                {
                    try
                    {
                        // Optionally check the C1xx Series
                        await new StatusCommand(_sicsProcessor, "WS").ExecuteAsync(cancellationToken);
                        _hasBuiltInWeights = true;
                    }
                    catch (SyntaxErrorException)
                    {
                        _hasBuiltInWeights = false;
                    }
                }
            }

            return HasBuiltInWeights;
        }

        /// <summary>
        /// Throws NullReferenceException until GetIfHasBuiltInWeights has stored a result, so that
        /// method must be awaited first.
        /// </summary>
        public override bool HasBuiltInWeights
        {
            get
            {
                if (_hasBuiltInWeights == null)
                {
                    throw new NullReferenceException();
                }
                return (bool)_hasBuiltInWeights;
            }
        }

    }
}
