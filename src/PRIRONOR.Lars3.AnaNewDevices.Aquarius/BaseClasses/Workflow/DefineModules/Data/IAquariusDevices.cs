/*
 * Holds the module lists with change notification, plus an error flag and the ModuleNotInSystem
 * and ModuleNotInDsm flags.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    public interface IAquariusDevices : INotifyPropertyChanged
    {
        IEnumerable<IModuleList> Modules { get; }

        bool HasErrors { get; }

        bool ModuleNotInSystem { get; }

        bool ModuleNotInDsm { get; }
    }
}
