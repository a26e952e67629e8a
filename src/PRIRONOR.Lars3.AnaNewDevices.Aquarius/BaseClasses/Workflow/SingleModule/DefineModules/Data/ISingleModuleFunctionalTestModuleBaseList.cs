/*
 * Exposes a sequence of ModuleType values for single-module functional tests.
 */
using System.Collections.Generic;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
    public interface ISingleModuleFunctionalTestModuleBaseList : IUniqueExtension
    {
        #region  Public Propeties

        IEnumerable<ModuleType> ModuleTypeList { get; }

        #endregion
    }
}
