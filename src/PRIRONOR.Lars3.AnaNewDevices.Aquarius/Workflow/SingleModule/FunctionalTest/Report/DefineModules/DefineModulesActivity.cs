/*
 * Binds the shared define-modules activity base to the functional-test system overview. The
 * constructor accepts only the ISingleFunctionalTestSystemOverview type and forwards it, with core
 * and record service, unchanged to the base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules
{
    public class DefineModulesActivity : SingleModuleDefineModulesBaseActivity
    {
        public DefineModulesActivity(ISingleFunctionalTestSystemOverview systemOverview, ICore core, IRecordService recordService)
            : base(systemOverview, core, recordService)
        {
        }
    }
}
