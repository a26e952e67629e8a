/*
 * A system overview narrowed to one module, adding the selected module type, a terminal module and
 * a list of module types on top of AquariusDevices and Initialize.
 */
using System.Collections.Generic;
using System.ComponentModel;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
    public interface ISingleModuleSystemOverviewBase : ISystemBaseOverview, INotifyPropertyChanged
    {
        #region  Public Propeties

        ModuleType SelectedModuleType { get; }

        IAquariusModule TerminalModule { get; }

        /// <summary>
        /// Has the same name and type as the property in ISingleModuleFunctionalTestModuleBaseList.
        /// </summary>
        IEnumerable<ModuleType> ModuleTypeList { get; }

        #endregion 
    }
}
