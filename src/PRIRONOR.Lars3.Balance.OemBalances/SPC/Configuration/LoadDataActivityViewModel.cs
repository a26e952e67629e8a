/*
 * Load-data view model for this balance family; it adds no behavior and forwards the specialized
 * activity and media manager to the shared workflow view model.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;

namespace PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration
{
    public class LoadDataActivityViewModel : Workflow.Configuration.LoadDataActivityViewModel
    {
        public LoadDataActivityViewModel(
            [NotNull] LoadDataActivity activity,
            [NotNull] IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
