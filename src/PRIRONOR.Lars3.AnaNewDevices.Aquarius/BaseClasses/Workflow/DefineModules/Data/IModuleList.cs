/*
 * A list of modules of one ModuleType, with a name, workflow options, visibility and flags for
 * mandatory entry, multiple selection and item errors, plus VerifyErrors.
 */
using System.Collections.Generic;
using System.ComponentModel;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    public interface IModuleList : INotifyPropertyChanged
    {
        ModuleType ModuleType { get; }

        IEnumerable<IAquariusModule> Items { get; }

        bool MultipleSelection { get; }

        bool IsMandatory { get; }

        string Name { get; }

        bool ItemsHaveErrors { get; }

        void VerifyErrors();

        string WorkFlowOptions { get; }
        /// <summary>
        /// This is the only settable member of the list.
        /// </summary>
        bool IsVisible { get; set; }
        bool HasItems { get; }
    }
}
