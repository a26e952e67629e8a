/*
 * Validates and resets the weights, tolerance and weight class for an external service sensitivity
 * adjustment, using the sensitivity specification assigned through Specification. Both weight
 * setters run the same checks in the same order: at most 9 decimals, greater than zero, not above
 * Capacity1, and at least 30% of Capacity1. A weight is stored and a change raised only when every
 * check passes. ResetToDefaults rebuilds the values from the specification, preferring a stored
 * _newReferenceWeight, and HasModifications compares the current values with those same sources.
 * Specification must be set before a non-null weight is assigned or ResetToDefaults runs, because
 * both read it without a null check.
 */
using System;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
    public class ExternalSensitivityAdjustmentSettings : PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings
    {
        /// <summary>
        /// Only a setter is overridden; it stores the specification that the validation, reset and
        /// comparison below all read.
        /// </summary>
        public override ISensitivitySpecification Specification
        {
            set { _specification = value; }
        }

        /// <summary>
        /// Reference weight validated against the specification's first capacity range before it is
        /// stored.
        /// </summary>
        public override Weight ReferenceWeight
        {
            get { return _referenceWeight; }
            set
            {
                // Assigning a value equal to the current one (by Weight's == operator) returns
                // early, so no change notification is raised.
                if (value == _referenceWeight)
                {
                    return;
                }

                // Null skips every check and clears the weight.
                if (value != null)
                {
                    //Concrete weight 
                    if (value.Decimals > 9)
                        throw new ArgumentException(
                            string.Format(Text.ArgumentExceptionMaxDecimals,
                                Weight.DecimalsInUnit(9, MeasurementUnit)));

                    // Zero and negative weights are rejected before the capacity checks.
                    if (value <= Weight.Zero)
                        throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);

                    // Anything above Capacity1 is rejected, for example 250 g when Capacity1 is
                    // 200 g.
                    if (value > _specification.Capacity1)
                    {
                        // When nothing has been stored yet and the specification has a second
                        // range, the device-configuration hint is appended to the message.
                        if (ReferenceWeight == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(
                                string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                                    _specification.Capacity1.ToString(_specification.Unit, true) +
                                    UnitMethods.LocaleInvariantAbbreviation(
                                        _specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }

                        throw new BalanceCapacityException(
                            string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                                _specification.Capacity1.ToString(_specification.Unit, true) +
                                UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                    }

                    // Lower bound is 30% of Capacity1 in grams: with a 200 g capacity the minimum
                    // is 60 g, so 59.9 g throws and 60 g passes.
                    if (value.Gram < _specification.Capacity1.Gram * 0.3M)
                    {
                        if (ReferenceWeight == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(
                                Text.ValueMustBeBetween30And100Percent + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }

                        throw new BalanceCapacityException(Text.ValueMustBeBetween30And100Percent);
                    }
                }

                // Reached only after all checks pass, so a rejected value leaves the previous
                // weight and raises no notification.
                _referenceWeight = value;
                RaisePropertyChanged(nameof(ReferenceWeight));
            }
        }

        /// <summary>
        /// Same validation as ReferenceWeight, applied to the conventional weight; its own stored
        /// value decides whether the configuration hint is added.
        /// </summary>
        public override Weight ConventionalWeight
        {
            get { return _conventionalWeight; }
            set
            {
                if (value == _conventionalWeight)
                {
                    return;
                }

                if (value != null)
                {
                    //Concrete weight 
                    if (value.Decimals > 9)
                        throw new ArgumentException(
                            string.Format(Text.ArgumentExceptionMaxDecimals,
                                Weight.DecimalsInUnit(9, MeasurementUnit)));

                    if (value <= Weight.Zero)
                        throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);

                    if (value > _specification.Capacity1)
                    {
                        if (ConventionalWeight == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(
                                string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                                    _specification.Capacity1.ToString(_specification.Unit, true) +
                                    UnitMethods.LocaleInvariantAbbreviation(
                                        _specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }

                        throw new BalanceCapacityException(
                            string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                                _specification.Capacity1.ToString(_specification.Unit, true) +
                                UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                    }

                    if (value.Gram < _specification.Capacity1.Gram * 0.3M)
                    {
                        if (ConventionalWeight == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(
                                Text.ValueMustBeBetween30And100Percent + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }

                        throw new BalanceCapacityException(Text.ValueMustBeBetween30And100Percent);
                    }
                }

                _conventionalWeight = value;
                RaisePropertyChanged(nameof(ConventionalWeight));
            }
        }

        /// <summary>
        /// Each assignment goes through the validating setters, so a specification weight outside
        /// 30–100% of Capacity1 throws here.
        /// </summary>
        public override void ResetToDefaults()
        {
            // Unit.None in _definitionUnit means no unit was defined, so the specification's unit
            // is used.
            MeasurementUnit = _definitionUnit == Unit.None ? _specification.Unit : _definitionUnit;
            // A reference weight stored in _newReferenceWeight takes priority over the
            // specification's default.
            ReferenceWeight = _newReferenceWeight ?? _specification.ReferenceWeight;
            // Copied as a new Weight with the same grams and decimals as the reference weight just
            // set, so both start equal. It becomes null when the specification has no reference
            // weight.
            ConventionalWeight = _specification.ReferenceWeight == null
                ? null
                : new Weight(ReferenceWeight.Gram, ReferenceWeight.Decimals);

            // A null specification tolerance leaves the current tolerance unchanged.
            if (_specification.Tolerance != null)
            {
                Tolerance = _specification.Tolerance;
            }

            // Trailing '*' characters are trimmed before parsing. A null or unparseable class
            // string resets the weight class to Undefined.
            if (_specification.WeightClassString != null && Enum.TryParse(_specification.WeightClassString.TrimEnd('*'), out WeightClass weightClass))
            {
                if (WeightClass != weightClass)
                {
                    WeightClass = weightClass;
                }
            }
            else
            {
                WeightClass = WeightClass.Undefined;
            }

            // The backing field is cleared directly, so the notification is raised by hand.
            _remarks = "";
            RaisePropertyChanged(nameof(Remarks));
        }

        /// <summary>
        /// Mirrors ResetToDefaults: true as soon as any value differs from what a reset would
        /// produce, and false when no specification is set.
        /// </summary>
        public override bool HasModifications
        {
            get
            {
                if (_specification == null)
                {
                    return false;
                }

                // The same reference source ResetToDefaults uses, so a freshly reset object
                // reports no modifications.
                var usedSpecificationRefweight = _newReferenceWeight ?? _specification.ReferenceWeight;

                // Weights compare by gram value only, and a null on either side never counts as a
                // change.
                if (ReferenceWeight != null && usedSpecificationRefweight != null &&
                    ReferenceWeight.Gram != usedSpecificationRefweight.Gram)
                {
                    return true;
                }

                if (ConventionalWeight != null && usedSpecificationRefweight != null &&
                    ConventionalWeight.Gram != usedSpecificationRefweight.Gram)
                {
                    return true;
                }

                // Tolerance counts only when both sides are non-null.
                if (Tolerance != null && _specification.Tolerance != null && Tolerance != _specification.Tolerance)
                {
                    return true;
                }

                // The class string parses as in ResetToDefaults; without a parseable class, any
                // value other than Undefined is a modification.
                if (_specification.WeightClassString != null && Enum.TryParse(_specification.WeightClassString.TrimEnd('*'), out WeightClass weightClass))
                {
                    if (WeightClass != weightClass)
                    {
                        return true;
                    }
                }
                else if (WeightClass != WeightClass.Undefined)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
