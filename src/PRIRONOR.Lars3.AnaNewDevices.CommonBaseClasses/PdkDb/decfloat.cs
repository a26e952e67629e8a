using System;
using System.Globalization;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb
{
    /// <summary>
    /// Decimal number as the PDK database of the instrument stores it ("decfloat" parameters). The text
    /// form is culture independent, e.g. "180.0" stays "180.0" on every machine.
    /// </summary>
    public class decfloat
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="decfloat"/> class with the value 0.
        /// </summary>
        public decfloat()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="decfloat"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public decfloat(decimal value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// A decimal number is taken as decfloat, so record fields can be set from decimals.
        /// </summary>
        public static implicit operator decfloat(decimal value)
        {
            return new decfloat(value);
        }

        /// <summary>
        /// Reads the culture independent text form of a decfloat.
        /// </summary>
        /// <param name="text">The text, e.g. "0.25" or "1E-3".</param>
        /// <returns>The number.</returns>
        /// <exception cref="FormatException">The text is no number.</exception>
        public static decfloat Parse(string text)
        {
            return new decfloat(decimal.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns the culture independent text form of the value.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
