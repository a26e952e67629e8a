using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityInput
{
    /// <summary>
    /// ViewModel for <see cref="ConductivityInputBaseActivity"/>.
    /// </summary>
    public abstract class ConductivityInputBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConductivityInputBaseActivityViewModel(ConductivityInputBaseActivity activity, ICore core) : base(activity, core)
        {

        }
    }
}
