namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.ClearCounter
{
    public class ClearCounterActivityViewModel : PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter.ClearCounterActivityViewModel
    {
        /// <summary>
        /// Adds nothing to the base clear counter view model.
        /// </summary>
        public ClearCounterActivityViewModel(ClearCounterActivity activity, IEventNotifier eventNotifier) : base(activity, eventNotifier)
        {
        }
    }
}
