/*
 * Reports which opening-width options the draft shield doors support, based on the last percent
 * query. A successful base query marks percentage control as available, and a query that throws
 * falls back to full opening width only.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx  
{
    public class DraftShieldDoors : TigrisBalances.DraftShieldDoors
    {
        private bool HasOpeningWidthOptions;

        public DraftShieldDoors(ISicsClient sicsClient)
            : base(sicsClient)
        {
        }

        public override OpeningWidthOptions OpeningWidthOptions
        {
            get
            {
                // The flag stays false until GetOpeningWidthPercent has been called, so a new
                // instance reports FullOpeningWidth.
                if (!HasOpeningWidthOptions)
                    return OpeningWidthOptions.FullOpeningWidth;
                return OpeningWidthOptions.OpeningPercentage;

            }
        }

        public override async Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken)
        {
            try
            {
                this.HasOpeningWidthOptions = true;
                return await base.GetOpeningWidthPercent(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The flag is set before the await, so a failing query must clear it again before
                // rethrowing.
                this.HasOpeningWidthOptions = false;
                throw;
            }
        }
    }
}
