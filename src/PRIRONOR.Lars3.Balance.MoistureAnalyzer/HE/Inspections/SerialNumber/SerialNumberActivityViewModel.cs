/*
 * View model for the HE serial number activity; the activity and event notifier go to the shared
 * base unchanged.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.SerialNumber
{
    public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
    {
        public SerialNumberActivityViewModel(SerialNumberActivity activity, IEventNotifier eventNotifier)
        : base (activity, eventNotifier)
        {
        }
    }
}
