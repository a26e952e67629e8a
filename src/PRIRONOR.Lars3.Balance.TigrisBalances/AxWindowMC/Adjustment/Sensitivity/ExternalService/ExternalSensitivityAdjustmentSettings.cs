/*
 * Limits the reference weight and the conventional weight of the external sensitivity adjustment
 * for AxWindowMC balances. Both setters ignore an assignment equal to the stored value. Otherwise
 * they check, in order: at most nine decimals, a strictly positive value, no more than
 * _specification.Capacity2, and at least 30 % of Capacity2 compared in grams. The first failing
 * check throws, and the stored value and listeners are left untouched. Only a changed, valid value
 * is stored and announced through PropertyChanged.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Sensitivity.ExternalService
{
    public class ExternalSensitivityAdjustmentSettings : 
        global::PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings
    {
        public override Weight ReferenceWeight
        {
            get => _referenceWeight;
            set
            {
                // Because the equality test comes first, re-assigning the current value skips both
                // the validation and the change notification.
                if (value == _referenceWeight)
                {
                    return;
                }

                if (value.Decimals > 9)
                {
                    throw new ArgumentException(string.Format(
                        Text.ArgumentExceptionMaxDecimals,
                        Weight.DecimalsInUnit(9, MeasurementUnit)));
                }

                if (value <= Weight.Zero)
                {
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                }

                // Going above capacity and falling below 30 % both throw BalanceCapacityException.
                // The decimals and sign checks throw ArgumentException instead.
                if (value > _specification.Capacity2)
                {
                    throw new BalanceCapacityException(string.Format(
                        Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                        $"{_specification.Capacity2.ToString(_specification.Unit, true)}" +
                        $"{UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)}"));
                }

                // The lower bound is compared in grams, so the unit the value is held in does not
                // matter. For example, with a Capacity2 of 220 g, anything below 66 g throws, and
                // exactly 66 g is accepted.
                if (value.Gram < _specification.Capacity2.Gram * 0.3m)
                {
                    throw new BalanceCapacityException(Text.ValueMustBeBetween30And100Percent);
                }

                _referenceWeight = value;
                RaisePropertyChanged(nameof(ReferenceWeight));
            }
        }

        public override Weight ConventionalWeight
        {
            get => _conventionalWeight;
            set
            {
                // The checks and their order match ReferenceWeight. Here the inequality test wraps
                // the body instead of returning early.
                if (_conventionalWeight != value)
                {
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

                    if (value > _specification.Capacity2)
                    {
                        throw new BalanceCapacityException(
                            string.Format(
                                Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                                $"{_specification.Capacity2.ToString(_specification.Unit, true)}" +
                                $"{UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)}"));
                    }

                    if (value.Gram < _specification.Capacity2.Gram * 0.3m)
                    {
                        throw new BalanceCapacityException(Text.ValueMustBeBetween30And100Percent);
                    }

                    _conventionalWeight = value;
                    RaisePropertyChanged(nameof(ConventionalWeight));
                }
            }
        }
    }
}
