/*
 * Holds and validates the user-editable inputs of a standard adjustment, derived from a
 * sensitivity specification, and raises change notifications for them. Assigning Specification
 * resets the unit, weights, weight class and remarks to the specification's defaults, so it has to
 * happen before the weight setters, which read it. The weight setters reject more than nine
 * decimals, values at or below zero and weights above the first capacity, and the conventional
 * weight must also fall in range of the reference weight. HasModifications compares the
 * conventional weight with the default the specification implies.
 */
using System;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Standard
{
    public class StandardAdjustmentBaseSettings : ObservableObject, IStandardAdjustmentBaseSettings
    {
        private string _weightClassString;
        protected Weight _referenceWeight;
        protected Weight _conventionalWeight;
        protected string _remarks;
        private int _numberOfInternalWeights;
        private ISensitivitySpecification _specification;

        public ISensitivitySpecification Specification
        {
            get { return _specification; }
            set
            {
                // Any assignment, even of the same object, overwrites user edits with the new
                // defaults; a null specification fails inside ResetToDefaults.
                _specification = value;
                ResetToDefaults();
            }
        }

        /// <summary>
        /// Set by the activity on each run from the built-in weight count; raises only on change.
        /// </summary>
        public int NumberOfInternalWeights
        {
            get { return _numberOfInternalWeights; }
            set
            {
                if (value == _numberOfInternalWeights)
                    return;

                _numberOfInternalWeights = value;
                RaisePropertyChanged("NumberOfInternalWeights");
            }
        }

        /// <summary>
        /// Unit.None until ResetToDefaults copies the specification's unit.
        /// </summary>
        private Unit _measurementUnit = Unit.None;

        public Unit MeasurementUnit
        {
            get { return _measurementUnit; }
            set
            {
                if (value == _measurementUnit)
                    return;

                _measurementUnit = value;
                RaisePropertyChanged(nameof(MeasurementUnit));
            }
        }

        public string WeightClassString
        {
            get { return _weightClassString; }
            set
            {
                if (value != _weightClassString)
                {
                    _weightClassString = value;
                    RaisePropertyChanged("WeightClassString");
                }
            }
        }

        public virtual Weight ReferenceWeight
        {
            get { return _referenceWeight; }
            set
            {
                if (value == _referenceWeight)
                    return;

                // Decimals are limited to nine, and the message reports that limit in the current
                // measurement unit, which is why ResetToDefaults sets the unit first.
                if (value.Decimals > 9)
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));

                if (value <= Weight.Zero)
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);

                // Only Capacity1 bounds the value; the extra hint about ranges in the device
                // configuration appears only while no reference weight is set yet and the
                // specification has a second capacity, as in the first ResetToDefaults.
                if (value > _specification.Capacity1)
                {
                    if (ReferenceWeight == null && _specification.Capacity2 != null)
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                    else
                        throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                }

                _referenceWeight = value;
                RaisePropertyChanged("ReferenceWeight");
            }
        }

        public virtual Weight ConventionalWeight
        {
            get { return _conventionalWeight; }
            set
            {
                // Null is rejected here; ResetToDefaults clears the field directly instead for a
                // weight class containing '*'.
                if (value == null)
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionEmptyFieldNotAllowed));

                if (value != _conventionalWeight)
                {
                    if (value.Decimals > 9)
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));

                    if (value <= Weight.Zero)
                        throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);

                    if (value > _specification.Capacity1)
                    {
                        if (ConventionalWeight == null && _specification.Capacity2 != null)
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)) + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        else
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity, _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                    }

                    // The range check uses the reference weight and a tolerance weight of one
                    // tenth of it, for example 20 g for a 200 g reference; ReferenceWeight must
                    // already be set for this line to work.
                    if (!value.IsInRange(ReferenceWeight, new Weight(ReferenceWeight.Gram * 0.1M)))
                    {
                        throw new BalanceCapacityException(string.Format(Text.ValueMustNotBeEmptyand, (_specification.Capacity1?.ToString() + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit))));
                    }
                    _conventionalWeight = value;
                    RaisePropertyChanged("ConventionalWeight");
                }
            }
        }

        public string Remarks
        {
            get { return _remarks; }
            set
            {
                // Null, empty and a single space are rejected while other whitespace, such as two
                // spaces, passes; more than 300 characters are rejected.
                if (string.IsNullOrEmpty(value) || value == " ")
                    throw new ArgumentException(Text.ArgumentExceptionNotEmptyOrSpace);

                if (value.Length > 300)
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 300));

                if (value != _remarks)
                {
                    _remarks = value;
                    RaisePropertyChanged("Remarks");
                }
            }
        }

        public virtual void ResetToDefaults()
        {
            // The unit is set first so weight messages use it; the reference weight then passes
            // through its validating setter and throws if the specification's default breaks its
            // rules.
            ResetMeasurementUnitToDefault();
            ReferenceWeight = _specification.ReferenceWeight;
            WeightClassString = _specification.WeightClassString;

            // A weight class containing '*' has no conventional default, so the field is cleared
            // without the setter's null check; otherwise the conventional weight starts as a copy
            // of the reference weight with the same grams and decimals.
            if (_specification.WeightClassString.Contains("*"))
            {
                _conventionalWeight = null;
                RaisePropertyChanged("ConventionalWeight");
            }
            else
            {
                ConventionalWeight = new Weight(ReferenceWeight.Gram, ReferenceWeight.Decimals);
            }

            // Cleared directly because the Remarks setter rejects an empty string.
            _remarks = "";
            RaisePropertyChanged("Remarks");
        }

        public virtual void ResetMeasurementUnitToDefault()
        {
            MeasurementUnit = _specification.Unit;
        }

        public virtual bool HasModifications
        {
            get
            {
                // Only the conventional weight counts, compared by gram value with the reference
                // weight for a '*' class and otherwise with the specification's conventional
                // weight; a null conventional weight never counts. For example, a specification
                // value of 100 g and a user value of 100.002 g reports true.
                if (_specification.WeightClassString.Contains("*"))
                {
                    if (ConventionalWeight != null && ConventionalWeight.Gram != ReferenceWeight.Gram)
                    {
                        return true;
                    }
                }
                else
                {
                    if (ConventionalWeight != null && ConventionalWeight.Gram != _specification.ConventionalWeight.Gram)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool _displayReady;

        public bool DisplayReady
        {
            get { return _displayReady; }
            set
            {
                // Raises on every assignment, even with an unchanged value, unlike the other
                // setters here.
                _displayReady = value;
                RaisePropertyChanged("DisplayReady");
            }
        }
    }
}
