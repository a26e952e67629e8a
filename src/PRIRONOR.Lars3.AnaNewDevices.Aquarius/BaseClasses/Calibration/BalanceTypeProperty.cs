/*
 * Enum device property for choosing how the balance is connected. It offers Usb and RS232,
 * defaults to Usb, and carries the XML attribute name under which BalanceTypeData writes the
 * choice into a record.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public class BalanceTypeProperty : DeviceEnumBaseProperty
    {
        /// <summary>
        /// Expression-bodied, so every read of EnumList builds a new collection; changes made to a
        /// returned list are not kept.
        /// </summary>
        private ObservableCollection<Enum> _compatibilityList => new ObservableCollection<Enum>()
        {
            EBalanceType.eBalanceType_Usb,
            EBalanceType.eBalanceType_RS232
        };
        public override ObservableCollection<Enum> EnumList => _compatibilityList;
        public string XmlAttributeName { get; }

        public BalanceTypeProperty(string propertyNameKey, string xmlAttributeName, EBalanceType defaultSelectedValue = EBalanceType.eBalanceType_Usb) : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // A string that is neither an EBalanceType name nor a number leaves NewSelectedValue
            // unchanged.
            if (Enum.TryParse(stringValue, out EBalanceType result))
            {
                NewSelectedValue = result;
            }
        }
    }
}
