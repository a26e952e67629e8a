/*
 * Holds the reference weight, tolerance and weight class for an external user sensitivity
 * adjustment, using the specification assigned through Specification. The ReferenceWeight setter
 * rejects values with more than 9 decimals, values of zero or less, and values outside 30–100% of
 * Capacity1. SetNewReferenceWeight rounds a user-supplied weight, validates it through that
 * setter, and records it as the preferred default that ResetToDefaults and HasModifications then
 * use. The conventional weight follows the reference weight whenever the reference is reset or
 * replaced.
 */
using System;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalSensitivityAdjustmentSettings : PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings
    {
        /// <summary>
        /// Stores the specification read by every validation, reset and comparison below; it must
        /// be set before any of them runs.
        /// </summary>
        public override ISensitivitySpecification Specification
        {
            set { _specification = value; }
        }

        /// <summary>
        /// Assigning an equal value is ignored, and null clears the weight without any check.
        /// </summary>
        public override Weight ReferenceWeight
        {
            get { return _referenceWeight; }
            set
            {
                if (value == _referenceWeight)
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

                    // A weight above Capacity1 throws. The device-configuration hint is added only
                    // while no weight is stored yet and a second range exists.
                    if (value > _specification.Capacity1)
                    {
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

                    // Below 30% of Capacity1 throws: with Capacity1 at 500 g, 149 g fails and 150
                    // g passes.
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

                // Stored and notified only after all checks pass.
                _referenceWeight = value;
                RaisePropertyChanged(nameof(ReferenceWeight));
            }
        }

        /// <summary>
        /// Values are reassigned through the validating setters, so an out-of-range default throws
        /// partway through.
        /// </summary>
        public override void ResetToDefaults()
        {
            MeasurementUnit = _definitionUnit == Unit.None ? _specification.Unit : _definitionUnit;
            ReferenceWeight = _newReferenceWeight ?? _specification.ReferenceWeight;

            // When the specification has no reference weight, the conventional weight keeps its
            // current value.
            if (_specification.ReferenceWeight != null)
            {
                ConventionalWeight = new Weight(ReferenceWeight.Gram, ReferenceWeight.Decimals);
            }

            if (_specification.Tolerance != null)
            {
                Tolerance = _specification.Tolerance;
            }

            // A trailing '*' is ignored; a missing or unparseable class string gives Undefined.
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

            // Remarks are cleared through the field, so the change is announced by hand.
            _remarks = "";
            RaisePropertyChanged(nameof(Remarks));
        }

        /// <summary>
        /// Reports whether any value differs from what ResetToDefaults would set; with no
        /// specification it is always false.
        /// </summary>
        public override bool HasModifications
        {
            get
            {
                if (_specification == null)
                {
                    return false;
                }

                // A weight set through SetNewReferenceWeight replaces the specification default as
                // the comparison base.
                var usedSpecificationRefweight = _newReferenceWeight ?? _specification.ReferenceWeight;

                // Gram values are compared, and null on either side is not a change.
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

                // Tolerance counts only when both it and the specification's tolerance are
                // non-null.
                if (Tolerance != null && _specification.Tolerance != null && Tolerance != _specification.Tolerance)
                {
                    return true;
                }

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

        /// <summary>
        /// Declared with new, so a call made through the base settings type does not reach this
        /// method. Null is ignored.
        /// </summary>
        public new void SetNewReferenceWeight(Weight newReferenceWeight)
        {
            if (newReferenceWeight != null)
            {
                // The new weight takes the decimals of the specification's reference weight, or
                // its own when the specification has none, and its rounded value is then used.
                var weightValue = new Weight(newReferenceWeight.Gram, _specification.ReferenceWeight != null ? _specification.ReferenceWeight.Decimals : newReferenceWeight.Decimals).RoundedValue;

                var candidateReferenceWeight = new Weight(weightValue);
                // Validated by the setter, so an out-of-range weight throws before
                // _newReferenceWeight is stored.
                ReferenceWeight = candidateReferenceWeight;
                // Stored only after the setter accepts the weight, so later resets and
                // HasModifications use it as the default.
                _newReferenceWeight = candidateReferenceWeight;
                // The conventional weight is set to the same grams and decimals as the accepted
                // reference.
                ConventionalWeight = new Weight(ReferenceWeight.Gram, ReferenceWeight.Decimals);
            }
        }
    }
}
