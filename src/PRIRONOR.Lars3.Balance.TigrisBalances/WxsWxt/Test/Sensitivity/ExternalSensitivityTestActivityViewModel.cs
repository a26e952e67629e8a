/*
 * Binds the base external sensitivity view model to this family's activity type and adds no
 * behaviour of its own.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Sensitivity
{
    public class ExternalSensitivityTestActivityViewModel : PRIRONOR.Lars3.Balance.Test.Sensitivity.ExternalSensitivityTestActivityViewModel
    {
        public ExternalSensitivityTestActivityViewModel(ExternalSensitivityTestActivity activity,
            IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
