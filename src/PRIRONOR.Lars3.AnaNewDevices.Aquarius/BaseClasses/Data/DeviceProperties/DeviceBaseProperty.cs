using System;
using System.Globalization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties
{
    /// <summary>
    /// A string based property that is read from and written to a device property. It carries the
    /// translation key of its name, the type the device stores and whether it may be written.
    /// </summary>
    public abstract class DeviceBaseProperty : StringBaseProperty
    {
        /// <summary>
        /// Gets the translation key of the property name; <see cref="StringBaseProperty.PropertyName"/>
        /// holds the translated text.
        /// </summary>
        public string PropertyNameKey { get; }

        /// <summary>
        /// Gets the type of the value the device stores (string, int or double).
        /// </summary>
        public virtual Type PropertyType { get; }

        /// <summary>
        /// Gets a value whether the property may be written to the device.
        /// </summary>
        public bool IsWritable { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name; an empty key gives an empty name.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        /// <param name="currentValue">The value currently stored on the device.</param>
        /// <param name="propertyType">The type of the value the device stores.</param>
        /// <param name="isWritable">True if the property may be written to the device.</param>
        protected DeviceBaseProperty(string propertyNameKey, string defaultValue, string currentValue, Type propertyType, bool isWritable = true)
            : base(string.IsNullOrEmpty(propertyNameKey) ? string.Empty : LocalizationManager.Translate(propertyNameKey), defaultValue, currentValue)
        {
            PropertyNameKey = propertyNameKey;
            PropertyType = propertyType ?? typeof(string);
            IsWritable = isWritable;
        }

        /// <summary>
        /// Takes the value read from the device as current value; numbers are written in the
        /// current culture, as they are parsed when written back.
        /// </summary>
        /// <param name="value">The value the device returned; null gives an empty text.</param>
        public virtual void UpdateCurrentValueFromDevice(object value)
        {
            UpdateCurrentAndDefaultValue(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty);
        }

        /// <summary>
        /// Takes a value read from the device as current value and enters it as new value, so a
        /// freshly read property starts from the device value.
        /// </summary>
        /// <param name="value">The value read from the device.</param>
        public virtual void UpdateCurrentAndDefaultValue(string value)
        {
            CurrentValue = value;
        }
    }
}
