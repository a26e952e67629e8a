using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// The issue date of the certificate of a calibration tool, together with the record field it
    /// is stored in.
    /// </summary>
    public class CalibrationToolCertificateDateProperty : DateProperty
    {
        /// <summary>
        /// Gets the translation key of the property name.
        /// </summary>
        public string PropertyNameKey { get; }

        /// <summary>
        /// Gets the name of the record field the date is stored in.
        /// </summary>
        public string XmlAttributeName { get; }

        /// <summary>
        /// Gets a value whether the date is shown only and may not be edited.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationToolCertificateDateProperty"/> class.
        /// </summary>
        public CalibrationToolCertificateDateProperty(string propertyNameKey, string xmlAttributeName, bool isReadOnly, DateTime? defaultValue)
            : base(LocalizationManager.Translate(propertyNameKey), defaultValue)
        {
            PropertyNameKey = propertyNameKey;
            XmlAttributeName = xmlAttributeName;
            IsReadOnly = isReadOnly;
        }
    }
}
