using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;

namespace PRIRONOR.Lars3.Balance.Test.Sensitivity
{
    /// <summary>
    /// View model of the external sensitivity test; all behaviour comes from the base view model.
    /// </summary>
    public class ExternalSensitivityTestActivityViewModel : SensitivityTestBaseActivityViewModel
    {
        public ExternalSensitivityTestActivityViewModel(ExternalSensitivityTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
