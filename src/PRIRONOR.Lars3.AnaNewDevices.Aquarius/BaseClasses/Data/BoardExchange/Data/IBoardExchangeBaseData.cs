/*
 * Contract for the data behind a board exchange: a read-only list of device property lists, flags
 * for unsaved data, errors and valid initial data, and a call that adds its results to a formatted
 * record.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    public interface IBoardExchangeBaseData : INotifyPropertyChanged, IUniqueExtension
    {
        IReadOnlyList<IDevicePropertiesBaseList> PropertiesList { get; }

        bool HasUnsavedData { get; }

        bool HasErrors { get; }

        bool IsInitialDataValid { get; }

        void AddResultsToRecord(FormattedResult formattedResult);
    }
}
