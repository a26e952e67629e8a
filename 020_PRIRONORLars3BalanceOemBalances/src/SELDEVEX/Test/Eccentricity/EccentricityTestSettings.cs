using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Wpf.Controls.Primitives;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity
{
    /// <summary>
    /// Eccentricity settings for these balances. Test weight and tolerance are checked against the
    /// specification's first-range capacity before they are stored.
    /// </summary>
    public class EccentricityTestSettings : EccentricityBaseSettings
    {
        /// <summary>
        /// Setting the test weight also moves the center reference weight, so the two always match
        /// after a set.
        /// </summary>
        public override Weight TestWeight
        {
            get => TestWeightBase;
            set {
                // Assigning the same value again does nothing and raises no change notification.
                if (value == TestWeightBase) {
                    return;
                }
                // Null skips all checks and clears the weight.
                if (value != null) {
                    // At most nine decimals are accepted. The message shows that limit in the
                    // current measurement unit.
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    if (value <= Weight.Zero)
                    {
                        throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                    }
                    // Only Capacity1 is checked, even on a balance that has a second range.
                    if (value > BaseSpecification.Capacity1)
                    {
                        // On the first assignment of a two-range balance, the message also points
                        // to the range setup in the device configuration, because the value most
                        // likely came from there.
                        if (TestWeight == null && BaseSpecification.Capacity2 != null) {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, BaseSpecification.Capacity1.ToString(BaseSpecification.Unit, true) + BaseSpecification.Unit.LocaleInvariantAbbreviation()) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, BaseSpecification.Capacity1.ToString(BaseSpecification.Unit, true) + BaseSpecification.Unit.LocaleInvariantAbbreviation()));
                    }
                }
                TestWeightBase = value;
                ReferenceCenterWeight = value;
                RaisePropertyChanged("TestWeight");
            }
        }
        public override Weight Tolerance
        {
            get => ToleranceBase;
            // Works like TestWeight, except that zero is allowed and the center reference weight
            // is left alone.
            set {
                if (value == ToleranceBase) {
                    return;
                }
                if (value != null) {
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    if (value < Weight.Zero)
                    {
                        throw new ArgumentException(Text.ArgumentExceptionWeightCannotBeNegative);
                    }
                    if (value > BaseSpecification.Capacity1)
                    {
                        if (Tolerance == null && BaseSpecification.Capacity2 != null) {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity, BaseSpecification.Capacity1.ToString(BaseSpecification.Unit, true) + BaseSpecification.Unit.LocaleInvariantAbbreviation()) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity, BaseSpecification.Capacity1.ToString(BaseSpecification.Unit, true) + BaseSpecification.Unit.LocaleInvariantAbbreviation()));
                    }
                }
                ToleranceBase = value;
                RaisePropertyChanged("Tolerance");
            }
        }

        /// <summary>
        /// True when the test weight, tolerance or number of tests differs from the specification.
        /// Weights are compared in grams, so the same mass in another unit does not count as a
        /// change.
        /// </summary>
        public override bool HasModifications
        {
            get {
                if (BaseSpecification == null) {
                    return false;
                }
                if (TestWeight != null && BaseSpecification.ReferenceWeight != null
                    && TestWeight.Gram != BaseSpecification.ReferenceWeight.Gram) {
                    return true;
                }
                // Tolerance is compared only when the specification also has a reference weight.
                if (Tolerance != null && BaseSpecification.ReferenceWeight != null && BaseSpecification.ToleranceWeight != null
                    && Tolerance.Gram != BaseSpecification.ToleranceWeight.Gram) {
                    return true;
                }
                if (NumberOfTestsRequested != BaseSpecification.Points) {
                    return true;
                }
                return false;
            }
        }
    }
}
