/*
 * Holds the editable eccentricity test weight and tolerance for this balance family and validates
 * each against the loaded specification before storing it. Every accepted change raises a property
 * notification. Setting the test weight also sets the reference centre weight. HasModifications
 * compares the current values with the specification in grams, so the same mass entered in another
 * unit does not count as a change.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity
{
    public class EccentricityTestSettings : EccentricityBaseSettings
    {
        public override Weight TestWeight
        {
            get => base.TestWeight;
            set {
                // Assigning the current value again skips both validation and the change
                // notification.
                if (value == base.TestWeight) {
                    return;
                }
                if (value != null) {
                    // More than 9 decimals is rejected; the message gives that limit in the
                    // current measurement unit.
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    // A test weight must be strictly positive; null is allowed and bypasses every
                    // check.
                    if (value <= Weight.Zero)
                    {
                        throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                    }
                    if (value > Specification.Capacity1)
                    {
                        // TestWeight still holds the previous value here, so the extra hint about
                        // DSM device ranges appears only when no test weight was set before and a
                        // second capacity exists.
                        if (TestWeight == null && Specification.Capacity2 != null) {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit)));
                    }
                }
                base.TestWeight = value;
                // The reference centre weight is kept equal to the test weight on every accepted
                // change, including null.
                ReferenceCenterWeight = value;
                RaisePropertyChanged("TestWeight");
            }
        }
        public override Weight Tolerance
        {
            get => base.Tolerance;
            set {
                if (value == base.Tolerance) {
                    return;
                }
                if (value != null) {
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    // Unlike the test weight, a zero tolerance is accepted; only negative values
                    // are rejected.
                    if (value < Weight.Zero)
                    {
                        throw new ArgumentException(Text.ArgumentExceptionWeightCannotBeNegative);
                    }
                    if (value > Specification.Capacity1)
                    {
                        if (Tolerance == null && Specification.Capacity2 != null) {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit)));
                    }
                }
                base.Tolerance = value;
                RaisePropertyChanged("Tolerance");
            }
        }

        public override bool HasModifications
        {
            // Without a specification nothing can be compared, so no modification is reported. For
            // example, a test weight of 200 g against a reference of 0.2 kg compares 200 with 200
            // and counts as unchanged.
            get {
                if (Specification == null) {
                    return false;
                }
                if (TestWeight != null && Specification.ReferenceWeight != null
                    && TestWeight.Gram != Specification.ReferenceWeight.Gram) {
                    return true;
                }
                // The tolerance is compared only when a reference weight also exists.
                if (Tolerance != null && Specification.ReferenceWeight != null && Specification.ToleranceWeight != null
                    && Tolerance.Gram != Specification.ToleranceWeight.Gram) {
                    return true;
                }
                if (NumberOfTestsRequested != Specification.Points) {
                    return true;
                }
                return false;
            }
        }
    }
}
