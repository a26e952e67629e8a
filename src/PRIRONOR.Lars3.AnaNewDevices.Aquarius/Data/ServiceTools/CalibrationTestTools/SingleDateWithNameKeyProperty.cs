using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// Validatable wrapper of the certificate date of a calibration tool, with the translation key
    /// of its name for reports.
    /// </summary>
    public class SingleDateWithNameKeyProperty : SingleDateBaseProperty
    {
        /// <summary>
        /// Gets the translation key of the property name.
        /// </summary>
        public string PropertyNameKey
        {
            get { return ((CalibrationToolCertificateDateProperty)Property).PropertyNameKey; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDateWithNameKeyProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped date.</param>
        public SingleDateWithNameKeyProperty(CalibrationToolCertificateDateProperty property) : base(property)
        {
        }
    }
}
