using System;
using System.Globalization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    /// <summary>
    /// One certified value of a test equipment as an editable property: the value entered is the
    /// certified value, shown beside the nominal value and the unit. The certified value must be a
    /// number.
    /// </summary>
    public class TestEquipmentStringInfo : StringBaseProperty
    {
        /// <summary>
        /// Gets the unit of the nominal and the certified value.
        /// </summary>
        public EServiceResistorUnit Unit { get; }

        /// <summary>
        /// Gets the nominal value.
        /// </summary>
        public string NominalValue { get; }

        /// <summary>
        /// Gets the certified value entered.
        /// </summary>
        public string CertifiedValue => NewValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestEquipmentStringInfo"/> class.
        /// </summary>
        /// <param name="propertyName">The designation of the value.</param>
        /// <param name="nominalValue">The nominal value.</param>
        /// <param name="certifiedValue">The certified value the editing starts from.</param>
        /// <param name="unit">The unit of both values.</param>
        public TestEquipmentStringInfo(string propertyName, string nominalValue, string certifiedValue, EServiceResistorUnit unit)
            : base(propertyName, certifiedValue, certifiedValue)
        {
            NominalValue = nominalValue;
            Unit = unit;
        }

        /// <summary>
        /// The certified value must be a number (e.g. "99.98").
        /// </summary>
        protected override void CheckValue(string value)
        {
            decimal number;
            if (string.IsNullOrWhiteSpace(value) || !decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException(Properties.CommonBaseClassesText.CertifiedValueMustBeANumber);
            }
        }
    }
}
