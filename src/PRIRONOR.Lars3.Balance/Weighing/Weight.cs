using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Represents a <see cref="Weight"/> with a fixed value, this includes the value, value in Gram and amount decimals.
  /// </summary>
  public class Weight : IComparable
  {
    /// <summary>
    /// Gets a weight instance with weight set to zero.
    /// </summary>
    public static Weight Zero { get; } = new Weight(0);

    /// <summary>
    /// Gets the weight value in its original unit of measurement.
    /// </summary>
    public decimal OriginalValue { get; }

    /// <summary>
    /// Gets the decimals of weight value in its original unit of measurement.
    /// </summary>
    public int OriginalDecimals { get; }

    /// <summary>
    /// Gets the weight value in gram.
    /// </summary>
    public decimal Gram { get; }

    /// <summary>
    /// Gets the weight value in gram for rounded decimals
    /// </summary>
    public decimal RoundedValue => decimal.Round(this.Gram, Decimals < 0 ? 0 : Decimals);

    /// <summary>
    /// Gets the amount of decimals of the weight value starting at the decimal point.
    /// </summary>
    public int Decimals { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Weight"/> class.
    /// </summary>
    /// <param name="gram">The weight in gram.</param>
    /// <param name="decimals">The weight decimals.</param>
    /// <param name="originalValue">The weight value in its original unit.</param>
    /// <param name="originalDecimals">The decimals of the weight value in its original unit.</param>
    public Weight(decimal gram, int decimals, decimal originalValue, int originalDecimals)
    {
      this.Gram = gram;
      this.Decimals = decimals;
      this.OriginalValue = originalValue;
      this.OriginalDecimals = originalDecimals;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Weight"/> class.
    /// </summary>
    /// <param name="gram">The weight in gram.</param>
    /// <param name="decimals">The weight decimals.</param>
    public Weight(decimal gram, int decimals)
    {
      this.Gram = gram;
      this.Decimals = decimals;
      this.OriginalValue = gram;
      this.OriginalDecimals = decimals;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Weight"/> class.
    /// </summary>
    /// <param name="gram">The weight in gram.</param>
    public Weight(decimal gram)
    {
      this.Gram = gram;

      // The invariant text of a decimal keeps its scale, so 1.50m gives 2 decimals while 1.5m
      // gives 1.
      string weightValue = gram.ToString(CultureInfo.InvariantCulture);
      int decimalPointIndex = weightValue.IndexOf('.');

      if (decimalPointIndex > 0)
        this.Decimals = weightValue.Length - (decimalPointIndex + 1);
      else
        this.Decimals = 0;

      this.OriginalValue = gram;
      this.OriginalDecimals = this.Decimals;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Weight"/> class.
    /// </summary>
    /// <param name="value">The decimal number to convert.</param>
    /// <param name="unit">The weight base <see cref="Unit"/></param>
    /// <exception cref="UnsupportedUnitException"><paramref name="unit"/> is not supported.</exception>
    public Weight(decimal value, Unit unit)
    {
      // Decimals in gram are shifted by the power of ten of the unit. For example, 1.5 kg has 1
      // original decimal and becomes 1500 g with -2 decimals.
      int valueDecimals = this.GetDecimals(value);
      this.OriginalValue = value;
      this.OriginalDecimals = valueDecimals;

      switch (unit)
      {
        case Unit.Gram:
          this.Gram = value;
          this.Decimals = valueDecimals;
          break;

        case Unit.Kilogram:
          this.Gram = value * 1000;
          this.Decimals = valueDecimals - 3;
          break;

        case Unit.Ton:
          this.Gram = value * 1000 * 1000;
          this.Decimals = valueDecimals - 6;
          break;

        case Unit.Milligram:
          this.Gram = value / 1000;
          this.Decimals = valueDecimals + 3;
          break;

        case Unit.Microgram:
          this.Gram = value / 1000 / 1000;
          this.Decimals = valueDecimals + 6;
          break;

        // Carat keeps the decimal count unchanged even though dividing by 5 adds a digit. For
        // example, 1.1 ct gives 0.22 g with Decimals 1.
        case Unit.Carat:
          this.Gram = value / 5;
          this.Decimals = valueDecimals;
          break;

        default:
          // The message names DSM units. Units that are valid in the enum but fall outside the six
          // listed here also end up in this branch.
          throw new UnsupportedUnitException(Text.UnitDefinedInDsmNotSupported);
      }
    }

    /// <summary>
    /// Returns the amount of decimals of a given <see cref="Decimal"/> number.
    /// </summary>
    /// <param name="value">The decimal number.</param>
    /// <returns>The amount of decimals of the number provided.</returns>
    private int GetDecimals(decimal value)
    {
      string weightValue = value.ToString(CultureInfo.InvariantCulture);
      int decimalPointIndex = weightValue.IndexOf('.');

      if (decimalPointIndex <= 0)
        return 0;
      return weightValue.Length - (decimalPointIndex + 1);
    }

    /// <summary>
    /// Creates a weight instance from the string containing weight value and DSM code.
    /// </summary>
    ///  <example>
    /// <code>
    /// w = Weight.FromString("123.345678 g");
    /// </code>
    /// or
    /// <code>
    /// var provider = new System.Globalization.NumberFormatInfo();
    /// provider.NumberDecimalSeparator = ",";
    /// w = Weight.FromString("123,345678 g", provider);
    /// </code>
    ///  </example>
    /// <param name="weightWithUnit">The string representing weight value in grams.</param>
    /// <param name="formatProvider">An IFormatProvider that supplies culture-specific formatting information.</param>
    /// <returns>A weight object.</returns>
    public static Weight FromString(string weightWithUnit, IFormatProvider formatProvider = null)
    {
      if (weightWithUnit == null)
        throw new ArgumentNullException("weightWithUnit");

      // Only leading whitespace is removed. A trailing space or a double space changes the number
      // of parts and triggers the ArgumentException.
      var splittedInput = weightWithUnit.TrimStart().Split(' ');

      if (splittedInput.Length != 2)
        throw new ArgumentException("A string containing a weight value and a unit separated by space expected");

      var weightValue = splittedInput[0];
      // Units not recognised by ToUnit come through as Unsupported, and the Weight constructor
      // then throws UnsupportedUnitException.
      var unit = splittedInput[1].ToUnit();

      return FromString(weightValue, unit, formatProvider);
    }

    /// <summary>
    /// Creates a <see cref="Weight"/> instance from the string containing weight value.
    /// </summary>
    /// <param name="weightValue">The string representing weight value.</param>
    /// <param name="unit">The weight base <see cref="Unit"/></param>
    /// <param name="formatProvider">An IFormatProvider that supplies culture-specific formatting information.</param>
    /// <returns>A <see cref="Weight"/> instance.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="weightValue"/> is <code>null</code></exception>
    /// <exception cref="ArgumentException"><paramref name="weightValue"/> is not weight value.</exception>
    /// <exception cref="UnsupportedUnitException"><paramref name="unit"/> is not supported.</exception>
    public static Weight FromString(string weightValue, Unit unit, IFormatProvider formatProvider = null)
    {
      if (weightValue == null)
        throw new ArgumentNullException("weightValue");

      decimal value;
      if (formatProvider == null)
      {
        // Without a provider, parsing uses the current culture and number styles without thousands
        // separators, so "1,5" is read differently depending on the system culture.
        if (!decimal.TryParse(weightValue, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value))
          throw new ArgumentException(Text.ArgumentExceptionNotWithinExpectedRange); //not exactly fitting exception message!
      }
      else
      {
        // NumberStyles.Any also accepts currency symbols, thousands separators and parentheses for
        // negative values.
        if (!decimal.TryParse(weightValue, NumberStyles.Any, formatProvider, out value))
          throw new ArgumentException(Text.ArgumentExceptionNotWithinExpectedRange);
      }

      return new Weight(value, unit);
    }

    /// <summary>
    /// Get the weight with decimals as string.
    /// </summary>
    /// <returns>The weight as string containing all trailing zeros.</returns>
    public override string ToString()
    {
      return this.ToString(Unit.Gram);
    }

    /// <summary>
    /// Creates a <see cref="String"/> containing the weight value in the <see cref="Unit"/> provided, with or without trailing zeros .
    /// </summary>
    /// <param name="unit">Unit in which the weight value is expected the weight value in.</param>
    /// <param name="withTrailingZeros">Flag declaring whether to keep trailing zeros in decimals or not.</param>
    /// <returns>A string with the weight value in the given unit with or without trailing zeros.</returns>
    public string ToString(Unit unit, bool withTrailingZeros = true)
    {
      decimal weightValue;
      int decimals;

      switch (unit)
      {
        case Unit.Gram:
          weightValue = this.Gram;
          decimals = this.Decimals;
          break;
        case Unit.Kilogram:
          weightValue = (this.Gram) / 1000;
          decimals = this.Decimals + 3;
          break;
        case Unit.Ton:
          weightValue = (this.Gram) / 1000 / 1000;
          decimals = this.Decimals + 6;
          break;
        case Unit.Milligram:
          // The sign of the decimal shift is the reverse of the constructor's. For example,
          // Decimals 2 in gram becomes -1 in milligram and is then shown as F0.
          weightValue = (this.Gram) * 1000;
          decimals = this.Decimals - 3;
          break;
        case Unit.Microgram:
          weightValue = (this.Gram) * 1000 * 1000;
          decimals = this.Decimals - 6;
          break;
        case Unit.Carat:
          weightValue = (this.Gram) * 5;
          decimals = this.Decimals;
          break;

        default:
          return "NO UNIT";
      }

      //If trailing zeros are to be removed.
      if (!withTrailingZeros)
      {
        // This format uses the current culture's decimal separator and rounds to 29 fractional
        // digits at most.
        return weightValue.ToString("0.#############################");
      }

      // Zero or negative decimals give "F0", so values in coarse units are printed without any
      // fraction.
      return weightValue.ToString("F" + (decimals > 0 ? decimals.ToString() : "0"));
    }

    /// <summary>
    /// Creates a <see cref="String"/> containing the weight value with its <see cref="Unit"/> with or without trailing zeros.
    /// </summary>
    /// <param name="unit">Unit in which the weight value is expected the weight value in.</param>
    /// <param name="withTrailingZeros">Flag declaring whether to keep trailing zeros in decimals or not.</param>
    /// <param name="withUnitText">Flag declaring if full text is to be used instead of a short text for the given unit.</param>
    /// <returns>String or a string with weight value and unit text.</returns>
    public string ToString(Unit unit, bool withTrailingZeros, bool withUnitText)
    {
      // The four branches cover every combination of the two flags. Whenever withUnitText is true,
      // the abbreviation is appended after a space.
      if (!withTrailingZeros && !withUnitText)
      {
        return this.ToString(unit, false);
      }

      if (withTrailingZeros && !withUnitText)
      {
        return this.ToString(unit, true);
      }

      if (!withTrailingZeros)
      {
        return this.ToString(unit, false) + " " + unit.LocaleInvariantAbbreviation();
      }

      return this.ToString(unit, true) + " " + unit.LocaleInvariantAbbreviation();
    }

    #region Operators

    /// <summary>
    /// The comparison operators use Gram only and ignore Decimals. == instead also requires equal
    /// Decimals, so a &lt;= b and a &gt;= b can hold while a == b is false. Null operands throw.
    /// </summary>
    public static bool operator >(Weight w1, Weight w2)
    {
      return w1.Gram > w2.Gram;
    }

    public static bool operator >=(Weight w1, Weight w2)
    {
      return w1.Gram >= w2.Gram;
    }

    public static bool operator <(Weight w1, Weight w2)
    {
      return w1.Gram < w2.Gram;
    }

    public static bool operator <=(Weight w1, Weight w2)
    {
      return w1.Gram <= w2.Gram;
    }

    public static Weight operator +(Weight w1, Weight w2)
    {
      // The sum takes the coarser of the two precisions. For example, 1.00 g (2 dp) plus 0.1 g (1
      // dp) gives Decimals 1.
      return new Weight((w1.Gram + w2.Gram), Math.Min(w1.Decimals, w2.Decimals));
    }

    public static Weight operator -(Weight w1, Weight w2)
    {
      return new Weight((w1.Gram - w2.Gram), Math.Min(w1.Decimals, w2.Decimals));
    }

    public static Weight operator /(Weight w, int i)
    {
      // Division by an int keeps Decimals, and i = 0 throws DivideByZeroException.
      return new Weight(w.Gram / i, w.Decimals);
    }

    [ExcludeFromCodeCoverage] /* This check is not written too (and is not done automatic too, see SE Guidelines)!*/
    public override bool Equals(object obj)
    {
      var weight = obj as Weight;
      if (weight != null)
        return Gram.Equals(weight.Gram) && Decimals.Equals(weight.Decimals); /* This check is not written to (and is not done automatic too, see SE Guidelines). */

      return false;
    }

    [ExcludeFromCodeCoverage] /* This check is not written too (and is not done automatic too, see SE Guidelines)! */
    public override int GetHashCode()
    {
      // The hash uses Gram only, so weights that are equal by Equals always share a hash.
      return this.Gram.GetHashCode();
    }

    [ExcludeFromCodeCoverage] /* This check is not written too (and is not done automatic too, see SE Guidelines)! */
    public static bool operator ==(Weight a, Weight b)
    {
      if (ReferenceEquals(a, b))
      {
        return true;
      }

      if (((object)a == null) || ((object)b == null))
      {
        return false;
      }

      return a.Gram == b.Gram && a.Decimals == b.Decimals;
    }

    public static bool operator !=(Weight a, Weight b)
    {
      return !(a == b);
    }

    #endregion

    #region Additional operations 

    /// <summary>
    /// Difference to <see cref="Gram"/>.
    /// </summary>
    /// <param name="decimalsInGram">Decimal places in gram.</param>
    /// <param name="unit">Unit to convert to.</param>
    /// <returns>
    /// Number of decimals in <paramref name="unit"/>.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="unit"/> is not supported.
    /// </exception>
    public static int DecimalsInUnit(int decimalsInGram, Unit unit)
    {
      // This method and DifferenceDecimalsToGram must agree with the shifts used in the
      // constructor and in ToString(Unit). For every supported unit, DecimalsInUnit(d, u) equals d
      // - DifferenceDecimalsToGram(u).
      switch (unit)
      {
        case Unit.Gram:
          return decimalsInGram;
        case Unit.Kilogram:
          return decimalsInGram + 3;
        case Unit.Ton:
          return decimalsInGram + 6;
        case Unit.Milligram:
          return decimalsInGram - 3;
        case Unit.Microgram:
          return decimalsInGram - 6;
        case Unit.Carat:
          return decimalsInGram;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Difference from another <see cref="Unit"/> to <see cref="Unit.Gram"/>.
    /// </summary>
    /// <param name="unit">Unit to convert.</param>
    /// <returns>Difference of factor to <see cref="Gram"/> in form of decimal places.</returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="unit"/> is not supported.
    /// </exception>
    public static int DifferenceDecimalsToGram(Unit unit)
    {
      switch (unit)
      {
        case Unit.Kilogram:
          return -3;
        case Unit.Ton:
          return -6;
        case Unit.Milligram:
          return 3;
        case Unit.Microgram:
          return 6;
        case Unit.Gram:
        case Unit.Carat:
          return 0;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    #endregion

    #region Interface Implementations

    /// <summary>
    /// IComparable implementation
    /// </summary>
    /// <param name="obj">The object to compare with.</param>
    /// <returns>The result of comparing the weights in gram.</returns>
    /// <exception cref="ArgumentException"><paramref name="obj"/> is not comparable.</exception>
    public int CompareTo(object obj)
    {
      // A null or non-Weight argument throws, unlike the IComparable convention that null sorts
      // first.
      var otherWeight = obj as Weight;
      if (otherWeight == null)
      {
        throw new ArgumentException("Objects are not comparable.");
      }

      return Gram.CompareTo(otherWeight.Gram);
    }
    #endregion

    /// <summary>
    /// Check if a Weight is in the range given by a reference and a tolerance.
    /// </summary>
    /// <param name="referenceWeight">Reference Weight</param>
    /// <param name="tolerance">Tolerance</param>
    /// <returns><c>true</c> is this Weight is in the range given by the parameters</returns>
    public bool IsInRange(Weight referenceWeight, Weight tolerance)
    {
      // Both bounds are inclusive. Because the comparison uses Gram only, the precision carried by
      // tolerance does not affect the result.
      return (this >= referenceWeight - tolerance) && (this <= referenceWeight + tolerance);
    }
  }
}
