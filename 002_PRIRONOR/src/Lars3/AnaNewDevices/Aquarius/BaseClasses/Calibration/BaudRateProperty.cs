using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    /// Enum property listing the selectable serial baud rates, from 300 to 57600, with 2400 as the
    /// default.
    /// </summary>
    public class BaudRateProperty : DeviceEnumBaseProperty
    {
        /// <summary>
        /// A new collection is built on every read of EnumList.
        /// </summary>
        private ObservableCollection<Enum> _compatibilityList => new ObservableCollection<Enum>()
        {
            EBaudRate.For300,
            EBaudRate.For600,
            EBaudRate.For1200,
            EBaudRate.For2400,
            EBaudRate.For4800,
            EBaudRate.For9600,
            EBaudRate.For19200,
            EBaudRate.For38400,
            EBaudRate.For57600
        };
        public override ObservableCollection<Enum> EnumList => _compatibilityList;
        public string XmlAttributeName { get; }

        public BaudRateProperty(string propertyNameKey, string xmlAttributeName, EBaudRate defaultSelectedValue = EBaudRate.For2400) : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }

        /// <summary>
        /// Strings that do not parse as EBaudRate are ignored, so the previous selection stays.
        /// </summary>
        public override void UpdateNewSelectedValue(string stringValue)
        {
            if (Enum.TryParse(stringValue, out EBaudRate result))
            {
                NewSelectedValue = result;
            }
        }
    }
}
