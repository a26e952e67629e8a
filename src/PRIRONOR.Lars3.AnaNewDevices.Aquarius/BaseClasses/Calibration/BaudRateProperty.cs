/*
 * Baud-rate selection built the same way as BalanceTypeProperty and DataBitsProperty. It has a
 * fixed option list exposed through EnumList, a default passed to the base constructor, and an XML
 * attribute name kept for writing the value into a record. It also parses stored text back into
 * the selection.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    /// Enum property listing the selectable serial baud rates the device supports, from 1200 to 57600, with 2400 as the
    /// default.
    /// </summary>
    public class BaudRateProperty : DeviceEnumBaseProperty
    {
        /// <summary>
        /// Rebuilt on each access of EnumList; the rates are listed in ascending order.
        /// </summary>
        private ObservableCollection<Enum> _compatibilityList => new ObservableCollection<Enum>()
        {
            EBaudRate.eBaudRate_1200,
            EBaudRate.eBaudRate_2400,
            EBaudRate.eBaudRate_4800,
            EBaudRate.eBaudRate_9600,
            EBaudRate.eBaudRate_19200,
            EBaudRate.eBaudRate_38400,
            EBaudRate.eBaudRate_57600
        };
        public override ObservableCollection<Enum> EnumList => _compatibilityList;
        public string XmlAttributeName { get; }

        public BaudRateProperty(string propertyNameKey, string xmlAttributeName, EBaudRate defaultSelectedValue = EBaudRate.eBaudRate_2400) : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }

        public override void UpdateNewSelectedValue(string stringValue)
        {
            // Parses stored text such as "eBaudRate_9600". Text that matches no EBaudRate name or
            // number keeps the current selection.
            if (Enum.TryParse(stringValue, out EBaudRate result))
            {
                NewSelectedValue = result;
            }
        }
    }
}
