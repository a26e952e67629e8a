using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Extension methods for collections which works with <see cref="Weight"/>.
  /// </summary>
  public static class EnumerableWeightExtensionMethods
  {
    #region AllEqualDecimals - Check

    /// <summary>
    /// Check if the decimals of all <see cref="Weight"/> instances in the collection are the same.
    /// </summary>
    /// <param name="values"> The values to check. </param>
    /// <returns> True in case all <see cref="Weight"/> instances in the collection have the same decimals, false otherwise.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="values"/> is null.</exception>
    /// <exception cref="InvalidOperationException">In case the collection is empty or its first element is null.</exception>
    public static bool AllEqualDecimals(this IEnumerable<Weight> values)
    {
      // Only the first element is required to be non-null.
      if (values == null) throw new ArgumentNullException("values");

      using (IEnumerator<Weight> enumerator = values.GetEnumerator())
      {
        if (!enumerator.MoveNext() || enumerator.Current == null)
          throw new InvalidOperationException();
        int expectedDecimals = enumerator.Current.Decimals;

        // The loop stops at the first null after the first element and returns true. Elements
        // after that null are never checked, so { 2 dp, null, 3 dp } counts as equal.
        while (enumerator.MoveNext() && enumerator.Current != null)
        {
          if (enumerator.Current.Decimals != expectedDecimals)
            return false;

        }
      }

      return true;
    }
    #endregion

    #region Average - Calculation

    /// <summary>
    /// Calculate the arithmetic mean for all <see cref="Weight"/> instances in the collection.
    /// </summary>
    /// <param name="values"> The values to check. </param>
    /// <returns> the arithmetic mean for all <see cref="Weight"/> instances in the collection.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="values"/> is null.</exception>
    /// <exception cref="InvalidOperationException">In case the collection is empty.</exception>
    public static Weight Average(this IEnumerable<Weight> values)
    {
      // values is enumerated only once here, so a lazy sequence is not evaluated twice.
      if (values == null) throw new ArgumentNullException("values");
      decimal sum = 0;
      long count = 0;
      // The result keeps the largest Decimals of the inputs plus one. For example, 1.00 g and 2.01
      // g (2 dp) average to 1.505 g with 3 dp.
      int decimals = 0;

      foreach (Weight weight in values)
      {
        if (weight.Decimals > decimals)
          decimals = weight.Decimals;

        // Each value is rounded to its own Decimals before it is summed, so digits below the shown
        // precision do not affect the mean.
        sum += weight.RoundedValue;
        ++count;
      }

      if (count > 0)
        return new Weight(sum / count, decimals + 1);
      throw new InvalidOperationException();
    }
    #endregion

    #region SampleVariance - Calculation

    /// <summary>
    /// Calculate the sample variance for all <see cref="Weight"/> instances in the collection.
    /// </summary>
    /// <param name="values"> The values to check. </param>
    /// <returns> the sample variance for all <see cref="Weight"/> instances in the collection.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="values"/> is null.</exception>
    /// <exception cref="InvalidOperationException">In case the collection holds less than two elements.</exception>
    public static Weight SampleVariance(this IEnumerable<Weight> values)
    {
      // The array is materialised because the values are enumerated twice, once for the mean and
      // once for the squared deviations. A null argument throws inside ToArray or Average rather
      // than in this method.
      var weightArray = values as Weight[] ?? values.ToArray();
      Weight avg = weightArray.Average();
      decimal sum = 0;
      long count = 0;

      foreach (Weight weight in weightArray)
      {
        // The deviation is taken from the unrounded mean in gram. For example, 1.00 and 2.01 have
        // mean 1.505, so the squares sum to 0.255025 and the variance is 0.255025 / 1.
        sum += (weight.RoundedValue - avg.Gram) * (weight.RoundedValue - avg.Gram);
        ++count;
      }

      // With exactly one element, Average succeeds but the divisor count - 1 would be zero, so the
      // method throws here instead. An empty input already throws in Average.
      if (count > 1)
        return new Weight(sum / (count - 1), avg.Decimals);
      throw new InvalidOperationException();
    }
    #endregion

    #region StandardDeviation - Calculation

    /// <summary>
    /// Calculate the sample standard deviation for all <see cref="Weight"/> instances in the collection.
    /// </summary>
    /// <param name="values"> The values to check. </param>
    /// <returns> the sample standard deviation for all <see cref="Weight"/> instances in the collection.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="values"/> is null.</exception>
    /// <exception cref="InvalidOperationException">In case the collection holds less than two elements.</exception>
    public static Weight StandardDeviation(this IEnumerable<Weight> values)
    {
      Weight variance = ((values as Weight[]) ?? values.ToArray()).SampleVariance();
      // Negative Decimals (from kilogram or ton inputs) are made positive before taking the root.
      // OriginalValue equals Gram for weights built by the two-argument constructor, which
      // SampleVariance always uses.
      if (variance.Decimals < 0)
        variance = new Weight(variance.OriginalValue, variance.Decimals * -1);

      // The root is computed in double, so the result can lose precision beyond about 15
      // significant digits.
      return new Weight((decimal)Math.Sqrt((double)variance.Gram), variance.Decimals);
    }

    #endregion
  }
}
