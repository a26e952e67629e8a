using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineModules
{
    /// <summary>
    /// The first step of the preventive maintenance: the technician selects the modules of the
    /// titrator (from the system overview of the home activity: connected modules and the ones DSM
    /// lists in the titrator's system) that the maintenance covers; several of a type may be
    /// selected.
    /// </summary>
    public class DefineModulesActivity : DefineModulesBaseActivity
    {
        public DefineModulesActivity(ISystemOverview systemOverview, ICore core, IRecordService recordService)
            : base(systemOverview, core, recordService)
        {
        }
    }
}
