using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange.Data
{
    /// <summary>
    /// The values a new mainboard must get: the serial number of the titrator, as DSM holds it.
    /// </summary>
    public class MainboardExchangeData : ObservableObject, IMainboardExchangeData
    {
        private readonly List<IDevicePropertiesBaseList> _propertiesList;

        /// <summary>
        /// Initializes a new instance from the DSM record of the connected titrator.
        /// </summary>
        public MainboardExchangeData(ICore core)
        {
            var serialNumber = core.Context?.DsmDevice?.SerialNumber ?? string.Empty;
            var data = new BoardExchangeData(
                new DeviceStringProperty("Aquarius:SerialNumber", serialNumber) ,
                new SingleStringDeviceProperty(new SerialNumberProperty("Aquarius:SerialNumber"), AquariusConstants.MainDeviceSerialNumberPropertyAddress),
                new SingleStringDeviceProperty(new SerialNumberProperty("Aquarius:SerialNumber", serialNumber, string.Empty), AquariusConstants.MainDeviceSerialNumberPropertyAddress));
            var list = new BoardExchangeDevicePropertyList(data, "Aquarius:MainBoard");
            list.PropertyChanged += List_PropertyChanged;
            _propertiesList = new List<IDevicePropertiesBaseList> { list };
        }

        /// <inheritdoc/>
        public IReadOnlyList<IDevicePropertiesBaseList> PropertiesList => _propertiesList;

        /// <inheritdoc/>
        public bool HasUnsavedData => _propertiesList.OfType<IBoardExchangeDevicePropertyList>().Any(l => l.BoardExchangeData.HasUnsavedData);

        /// <inheritdoc/>
        public bool HasErrors => _propertiesList.Any(l => l.HasErrors);

        /// <inheritdoc/>
        public bool IsInitialDataValid => _propertiesList.OfType<IBoardExchangeDevicePropertyList>().All(l => l.IsInitialDataValid);

        /// <summary>
        /// Lists each value with the value the board had and the value written.
        /// </summary>
        public void AddResultsToRecord(FormattedResult formattedResult)
        {
            foreach (var list in _propertiesList.OfType<IBoardExchangeDevicePropertyList>())
            {
                var data = list.BoardExchangeData;
                var actual = data.Properties.First();
                var written = data.Properties.Last();
                formattedResult.AppendParameter(new TranslatableParameter { Key = written.PropertyNameKey, Value = written.NewValue });
                formattedResult.AppendParameter(new Parameter { Key = "Aquarius:ActualValue", Value = actual.CurrentValue });
            }
        }

        private void List_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(PropertiesList));
        }
    }
}
