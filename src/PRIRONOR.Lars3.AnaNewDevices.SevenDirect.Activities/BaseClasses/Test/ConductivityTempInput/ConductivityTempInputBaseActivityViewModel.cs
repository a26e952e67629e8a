using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityTempInput
{
    /// <summary>
    /// ViewModel for <see cref="ConductivityTempInputBaseActivity"/>.
    /// </summary>
    public abstract class ConductivityTempInputBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConductivityTempInputBaseActivityViewModel(ConductivityTempInputBaseActivity activity, ICore core) : base(activity, core)
        {

        }
    }
}
