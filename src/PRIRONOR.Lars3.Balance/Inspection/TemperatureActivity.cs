/*
 * Temperature inspection activity that passes the balance and event notifier to the temperature
 * base activity and adds nothing of its own.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection.Temperature;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class TemperatureActivity : TemperatureBaseActivity
    {
        public TemperatureActivity(IBalance balance, IEventNotifier eventNotifier) : base(balance, eventNotifier)
        {
        }
    }
}
