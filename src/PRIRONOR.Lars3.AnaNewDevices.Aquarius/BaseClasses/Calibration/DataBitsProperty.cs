/*
 * Data-bits selection offering For7 and For8, with For8 as the default. It keeps the XML attribute
 * name used to map the choice into a record and parses stored text back into the selection.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public class DataBitsProperty : DeviceEnumBaseProperty
    {
        /// <summary>
        /// A new two-item collection is built on every read of EnumList.
        /// </summary>
        private ObservableCollection<Enum> _compatibilityList => new ObservableCollection<Enum>()
        {
            EDataBits.For7,
            EDataBits.For8
        };
        public override ObservableCollection<Enum> EnumList => _compatibilityList;
        public string XmlAttributeName { get; }

        public DataBitsProperty(string propertyNameKey, string xmlAttributeName, EDataBits defaultSelectedValue = EDataBits.For8) : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // Text that is neither an EDataBits name nor a number leaves the selection unchanged.
            if (Enum.TryParse(stringValue, out EDataBits result))
            {
                NewSelectedValue = result;
            }
        }
    }
}
