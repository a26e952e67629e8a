using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Terminal
{
    /// <summary>
    /// The terminal test of firmware before version 2 (a checklist on the titrator's terminal), as a
    /// step of the maintenance and functional-test workflows.
    /// </summary>
    public class TerminalTestActivity : TerminalTestBaseActivity
    {
        public TerminalTestActivity(IFunctionalTestsTerminalList checklist, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(checklist, core, deviceCommunication, recordService)
        {
        }
    }
}
