using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data
{
    /// <summary>
    /// The module types offered in the single-module functional test of a volumetric titrator, in this order.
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
                    ModuleType.DDrive,
                    ModuleType.Burette,
                    ModuleType.DSens,
                    ModuleType.DPump
                };
            }
        }
    }
}
