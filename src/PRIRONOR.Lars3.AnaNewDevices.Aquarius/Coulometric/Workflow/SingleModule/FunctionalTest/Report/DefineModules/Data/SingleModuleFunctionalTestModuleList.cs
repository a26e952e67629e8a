using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data
{
    /// <summary>
    /// The module types offered in the single-module functional test of a coulometric titrator, in this order.
    /// </summary>
    public class SingleModuleFunctionalTestModuleList : ISingleModuleFunctionalTestModuleList
    {
        public IEnumerable<ModuleType> ModuleTypeList
        {
            get
            {
                return new[]
                {
                    ModuleType.Terminal,
                    ModuleType.GeneratorElectrode,
                    ModuleType.DSens,
                    ModuleType.DPump
                };
            }
        }
    }
}
