/*
 * Serial number inspection activity that passes the core, balance, mode manager and record service
 * unchanged to the shared serial number base activity.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class SerialNumberActivity : SerialNumberBaseActivity
    {
        public SerialNumberActivity(ICore core, IBalance balance, IBalanceModeManager modeManager,
            IRecordService recordService)
            : base(core, balance, modeManager, recordService)
        {
        }
    }
}
