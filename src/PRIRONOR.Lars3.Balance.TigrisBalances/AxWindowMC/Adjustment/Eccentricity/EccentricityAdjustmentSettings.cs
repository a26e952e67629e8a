/*
 * Validates the test weight and the tolerance for the AxWindowMC eccentricity adjustment before
 * storing them in the base settings. Each setter checks three things in order: at most nine
 * decimals, a range rule, and no more than BaseSpecification.Capacity2. For the range rule, the
 * test weight must be strictly positive and the tolerance must be zero or more. The first failed
 * check throws and nothing is stored. Both setters raise PropertyChanged after every accepted
 * assignment, even if the value did not change.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Eccentricity
{
    internal class EccentricityAdjustmentSettings :  EccentricityAdjustmentBaseSettings
    {
        public override Weight TestWeight
        {
            get => base.TestWeight;
            set
            {
                // The decimals rule is checked before the sign and capacity rules. The message
                // expresses the nine-decimal limit in the current MeasurementUnit through
                // Weight.DecimalsInUnit.
                if (value.Decimals > 9)
                {
                    throw new ArgumentException(
                        string.Format(
                            Text.ArgumentExceptionMaxDecimals,
                            Weight.DecimalsInUnit(9, MeasurementUnit)));
                }

                if (value <= Weight.Zero)
                {
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                }

                // Exceeding capacity throws BalanceCapacityException, not ArgumentException. The
                // message shows Capacity2 in the specification unit followed by that unit's
                // locale-invariant abbreviation.
                if (value > BaseSpecification.Capacity2)
                {
                    throw new BalanceCapacityException(
                        string.Format(
                            Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                            $"{BaseSpecification.Capacity2.ToString(BaseSpecification.Unit, true)}" +
                            $"{UnitMethods.LocaleInvariantAbbreviation(BaseSpecification.Unit)}"));
                }

                TestWeightBase = value;
                // A valid test weight also becomes the center reference weight. For example,
                // assigning 100 g leaves both TestWeightBase and ReferenceCenterWeight at 100 g.
                ReferenceCenterWeight = value;
                RaisePropertyChanged(nameof(TestWeight));
            }
        }

        public override Weight Tolerance
        {
            get => base.Tolerance;
            set
            {
                if (value.Decimals > 9)
                {
                    throw new ArgumentException(
                        string.Format(
                            Text.ArgumentExceptionMaxDecimals,
                            Weight.DecimalsInUnit(9, MeasurementUnit)));
                }

                // Unlike TestWeight, zero is accepted here: a tolerance of 0 passes, and only
                // negative values throw.
                if (value < Weight.Zero)
                {
                    throw new ArgumentException(Text.ArgumentExceptionWeightCannotBeNegative);
                }

                if (value > BaseSpecification.Capacity2)
                {
                    throw new BalanceCapacityException(
                        string.Format(
                            Text.BalanceCapacityExceptionToleranceCannotExceedCapacity,
                            $"{BaseSpecification.Capacity2.ToString(BaseSpecification.Unit, true)}" +
                            $"{UnitMethods.LocaleInvariantAbbreviation(BaseSpecification.Unit)}"));
                }
                
                ToleranceBase = value;
                RaisePropertyChanged(nameof(Tolerance));
            }
        }
    }
}
