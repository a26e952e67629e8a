using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// A text value of a calibration tool (serial number, model, certificate data ...) together
    /// with the name of the record field it is stored in.
    /// </summary>
    public abstract class CalibrationToolBaseStringProperty : StringBaseProperty
    {
        /// <summary>
        /// Gets the translation key of the property name.
        /// </summary>
        public string PropertyNameKey { get; }

        /// <summary>
        /// Gets the name of the record field (e.g. "SerialNumber" of MultiMeterRecord) the value is stored in.
        /// </summary>
        public string XmlAttributeName { get; }

        /// <summary>
        /// Gets a value whether the value is shown only and may not be edited.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationToolBaseStringProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="xmlAttributeName">The name of the record field.</param>
        /// <param name="isReadOnly">True if the value may not be edited.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        protected CalibrationToolBaseStringProperty(string propertyNameKey, string xmlAttributeName, bool isReadOnly, string defaultValue)
            : base(LocalizationManager.Translate(propertyNameKey), defaultValue, defaultValue)
        {
            PropertyNameKey = propertyNameKey;
            XmlAttributeName = xmlAttributeName;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Takes a stored value as current and new value, so a loaded tool shows no unsaved data.
        /// </summary>
        /// <param name="value">The stored value; null is taken as empty.</param>
        public void Load(string value)
        {
            CurrentValue = value ?? string.Empty;
            NewValue = CurrentValue;
        }
    }
}
