using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
    /// <summary>
    /// The modules offered for a single-module functional test: single-module modules (one module
    /// of a type may be selected).
    /// </summary>
    public class SingleModuleFunctionalTestDevices : SingleModuleDevices
    {
        public SingleModuleFunctionalTestDevices(IEnumerable<Device> dsmDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, ICollection<ModuleType> moduleTypesToShow, ICollection<ModuleType> connectedModuleTypesToShow)
            : base(dsmDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow)
        {
        }
    }
}
