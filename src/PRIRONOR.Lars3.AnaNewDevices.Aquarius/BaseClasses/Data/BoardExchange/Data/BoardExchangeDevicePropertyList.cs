using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    /// <summary>
    /// The device properties of one value a new board must get: the current value is read, the new
    /// value is written.
    /// </summary>
    public class BoardExchangeDevicePropertyList : DevicePropertiesBaseList, IBoardExchangeDevicePropertyList
    {
        /// <inheritdoc/>
        public IBoardExchangeData BoardExchangeData { get; }

        /// <inheritdoc/>
        public override IReadOnlyList<SingleStringBaseDeviceProperty> List
        {
            get { return BoardExchangeData.Properties; }
        }

        /// <inheritdoc/>
        public bool IsInitialDataValid
        {
            get { return BoardExchangeData.IsInitialDataValid; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardExchangeDevicePropertyList"/> class.
        /// </summary>
        public BoardExchangeDevicePropertyList(IBoardExchangeData boardExchangeData, string nameKey)
        {
            BoardExchangeData = boardExchangeData;
            NameKey = nameKey;
            Name = boardExchangeData.PropertyName;
            foreach (var property in List)
            {
                property.PropertyChanged += (sender, e) => RaisePropertyChanged(nameof(List));
            }
        }
    }
}
