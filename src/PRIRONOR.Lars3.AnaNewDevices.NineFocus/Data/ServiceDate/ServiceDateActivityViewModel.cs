using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.ServiceDate
{
    /// <summary>
    /// View model of the service date step: the dates and the frequency as the shared base shows
    /// them, with the instruction of the G5 service date steps.
    /// </summary>
    public class ServiceDateActivityViewModel : ServiceDateBaseActivityViewModel
    {
        protected override string ServiceDateInstruction => AquariusText.SetTodayAndNextServiceDueDate;

        public ServiceDateActivityViewModel(ServiceDateActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
