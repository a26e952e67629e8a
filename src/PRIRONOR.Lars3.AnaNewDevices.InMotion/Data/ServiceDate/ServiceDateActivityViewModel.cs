/*
 * Service date view model for this device that reuses the shared base view model and supplies only
 * the instruction text shown to the user.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ServiceDate
{
    public class ServiceDateActivityViewModel : ServiceDateBaseActivityViewModel
    {
        public ServiceDateActivityViewModel(ServiceDateBaseActivity activity, IEventNotifier eventNotifier)
            : base(activity, eventNotifier)
        {
        }

        protected override string ServiceDateInstruction { get { return Balance.Properties.Text.ServiceDateInstruction; } }
    }
}
