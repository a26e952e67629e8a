/*
 * A device property list that also carries board exchange data, reports whether its initial data
 * is valid and raises change notifications.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    public interface IBoardExchangeDevicePropertyList : IDevicePropertiesBaseList, INotifyPropertyChanged, IUniqueExtension
    {
        IBoardExchangeData BoardExchangeData { get; }

        bool IsInitialDataValid { get; }
    }
}
