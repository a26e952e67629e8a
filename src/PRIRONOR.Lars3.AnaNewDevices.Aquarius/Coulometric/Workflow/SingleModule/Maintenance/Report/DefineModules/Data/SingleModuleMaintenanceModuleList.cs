using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
    /// <summary>
    /// The module types offered in the single-module maintenance of a coulometric titrator, in this order.
    /// </summary>
    public class SingleModuleMaintenanceModuleList : ISingleModuleMaintenanceModuleList
    {
        public IEnumerable<ModuleType> ModuleTypeList
        {
            get
            {
                return new[]
                {
                    ModuleType.GeneratorElectrode,
                    ModuleType.DSens,
                    ModuleType.DPump
                };
            }
        }
    }
}
