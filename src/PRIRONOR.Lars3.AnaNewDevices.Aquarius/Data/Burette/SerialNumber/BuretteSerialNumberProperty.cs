/*
 * Defines the burette serial number property, which narrows the inherited serial number check to a
 * length of 1 to 10 characters and reports any other length as an ArgumentException with a
 * localized message.
 */
using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    public class BuretteSerialNumberProperty : SerialNumberBaseProperty
    {
        public BuretteSerialNumberProperty(string propertyName, string defaultValue, string currentValue) : base(
            propertyName,
            defaultValue, currentValue)
        {
        }

        public BuretteSerialNumberProperty(string propertyName) : base(propertyName, "", "")
        {
        }

        protected override void CheckCharacterLength(string value)
        {
            // Both bounds are inclusive: "A1" passes, while an empty string or an 11-character
            // value throws.
            if (value.Length > 10 || value.Length < 1)
            {
                throw new ArgumentException(string.Format(AquariusText.MustBeXCharacters, 1, 10));
            }
        }
    }

}
