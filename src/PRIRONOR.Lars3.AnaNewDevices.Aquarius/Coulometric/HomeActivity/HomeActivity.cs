/*
 * Coulometric home activity; it adds nothing to HomeBaseActivity and only forwards the
 * status-and-statistics data, system overview, core, device communication and record service to
 * it.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity
{
    public class HomeActivity : HomeBaseActivity
    {
        public HomeActivity(IStatusAndStatistics statusAndStatistics, ISystemOverview systemOverview, ICore core,
            IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(statusAndStatistics, systemOverview, core, deviceCommunication, recordService)
        {
        }
    }
}
