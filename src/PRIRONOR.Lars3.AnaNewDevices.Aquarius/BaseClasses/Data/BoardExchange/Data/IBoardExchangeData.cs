/*
 * Contract for one named board exchange property: its string device properties, its error and
 * unsaved-data flags, a Reset call, and the new factory property used when the board is exchanged.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    public interface IBoardExchangeData
    {
        bool HasErrors { get; }
        bool HasUnsavedData { get; }

        void Reset();
        string PropertyName { get; }
        IReadOnlyList<SingleStringBaseDeviceProperty> Properties { get; }

        bool IsInitialDataValid { get; }

        SingleStringBaseDeviceProperty GetNewFactoryDevicePropertyIfExchanged();
    }
}
