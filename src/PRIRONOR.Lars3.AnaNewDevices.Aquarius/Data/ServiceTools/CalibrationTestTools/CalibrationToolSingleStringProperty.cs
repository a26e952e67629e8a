using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// Validatable wrapper of a text value of a calibration tool, as the tool views show it.
    /// </summary>
    public class CalibrationToolSingleStringProperty : SingleStringBaseProperty
    {
        /// <summary>
        /// Gets the translation key of the property name.
        /// </summary>
        public string PropertyNameKey
        {
            get { return ((CalibrationToolBaseStringProperty)Property).PropertyNameKey; }
        }

        /// <summary>
        /// Gets a value whether the value may not be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return ((CalibrationToolBaseStringProperty)Property).IsReadOnly; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationToolSingleStringProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped text value.</param>
        public CalibrationToolSingleStringProperty(CalibrationToolBaseStringProperty property) : base(property)
        {
        }
    }
}
