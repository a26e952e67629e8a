/*
 * Gathers what a data export needs: instrument info, the module devices, the property lists to
 * export, adjustment data with its module types, counters, and the last and next service dates,
 * plus cancellable asynchronous Initialize and GetData methods.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport.Data
{
    public interface IDataExportData : IUniqueExtension
    {
        IInstrumentInfo InstrumentInfo { get; }
        IAquariusDevices AquariusDevices { get; }

        IReadOnlyList<IDevicePropertiesList> PropertiesToExport { get; }

        IReadOnlyList<IDevicePropertiesList> AdjustmentData { get; }
        IReadOnlyList<ModuleType> AdjustmentDataModuleTypes { get; }

        IReadOnlyList<IDevicePropertiesList> CountersData { get; }

        /// <summary>
        /// DateTime is a value type, so these dates are never null; one an implementation leaves
        /// unset reads as DateTime.MinValue.
        /// </summary>
        DateTime LastServiceDate { get; }
        DateTime NextServiceDate { get; }

        Task Initialize(CancellationToken cancellationToken);
        Task GetData(CancellationToken cancellationToken);
    }
}
