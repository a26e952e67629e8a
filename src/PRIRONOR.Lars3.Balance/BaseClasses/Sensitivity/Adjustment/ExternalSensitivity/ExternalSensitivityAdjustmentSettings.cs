using System;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity
{
    /// <summary>
    /// The settings of a sensitivity adjustment with an external weight: reference and
    /// conventional weight, tolerance and weight class. The defaults come from the specification;
    /// a reference weight read from the balance replaces its reference weight. The balance
    /// families override the weight checks where their capacities differ.
    /// </summary>
    public class ExternalSensitivityAdjustmentSettings : ObservableObject
    {
        protected ISensitivitySpecification _specification;
        protected Weight _referenceWeight;
        protected Weight _conventionalWeight;
        protected Weight _newReferenceWeight;
        protected Unit _definitionUnit = Unit.None;
        protected string _remarks = string.Empty;
        private Weight _tolerance;
        private WeightClass _weightClass;
        private Unit _measurementUnit = Unit.None;

        public virtual ISensitivitySpecification Specification
        {
            get { return _specification; }
            set { _specification = value; }
        }

        public Unit MeasurementUnit
        {
            get { return _measurementUnit; }
            set
            {
                if (value != _measurementUnit)
                {
                    _measurementUnit = value;
                    RaisePropertyChanged(nameof(MeasurementUnit));
                }
            }
        }

        /// <summary>
        /// The unit the balance defines its weights in; None until it has been read.
        /// </summary>
        public Unit DefinitionUnit => _definitionUnit;

        public virtual Weight ReferenceWeight
        {
            get { return _referenceWeight; }
            set
            {
                if (value == _referenceWeight)
                {
                    return;
                }

                CheckWeight(value);
                _referenceWeight = value;
                RaisePropertyChanged(nameof(ReferenceWeight));
            }
        }

        public virtual Weight ConventionalWeight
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
                    CheckWeight(value);
                }

                _conventionalWeight = value;
                RaisePropertyChanged(nameof(ConventionalWeight));
            }
        }

        public Weight Tolerance
        {
            get { return _tolerance; }
            set
            {
                _tolerance = value;
                RaisePropertyChanged(nameof(Tolerance));
            }
        }

        public WeightClass WeightClass
        {
            get { return _weightClass; }
            set
            {
                _weightClass = value;
                RaisePropertyChanged(nameof(WeightClass));
            }
        }

        public string Remarks
        {
            get { return _remarks; }
            set
            {
                if (value != null && value.Length > 300)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 300));
                }

                _remarks = value ?? string.Empty;
                RaisePropertyChanged(nameof(Remarks));
            }
        }

        public void SetDefinitionUnit(Unit unit)
        {
            _definitionUnit = unit;
            RaisePropertyChanged(nameof(DefinitionUnit));
        }

        /// <summary>
        /// The reference weight the balance is set to; it replaces the one of the specification.
        /// </summary>
        public void SetNewReferenceWeight(Weight weight)
        {
            _newReferenceWeight = weight;
            ResetToDefaults();
        }

        public virtual void ResetToDefaults()
        {
            if (_specification == null)
            {
                return;
            }

            MeasurementUnit = _definitionUnit == Unit.None ? _specification.Unit : _definitionUnit;
            var referenceWeight = _newReferenceWeight ?? _specification.ReferenceWeight;
            if (referenceWeight != null)
            {
                ReferenceWeight = referenceWeight;
                ConventionalWeight = new Weight(referenceWeight.Gram, referenceWeight.Decimals);
            }

            Tolerance = _specification.Tolerance;
            WeightClass weightClass;
            WeightClass = _specification.WeightClassString != null && Enum.TryParse(_specification.WeightClassString.TrimEnd('*'), out weightClass)
                ? weightClass
                : WeightClass.Undefined;

            _remarks = string.Empty;
            RaisePropertyChanged(nameof(Remarks));
        }

        public virtual bool HasModifications
        {
            get
            {
                if (_specification == null)
                {
                    return false;
                }

                var defaultWeight = _newReferenceWeight ?? _specification.ReferenceWeight;
                return (ReferenceWeight != null && defaultWeight != null && ReferenceWeight.Gram != defaultWeight.Gram)
                       || (ConventionalWeight != null && defaultWeight != null && ConventionalWeight.Gram != defaultWeight.Gram);
            }
        }

        /// <summary>
        /// A weight must have at most 9 decimals, be above zero and not exceed the first capacity.
        /// </summary>
        protected void CheckWeight(Weight value)
        {
            if (value == null)
            {
                throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
            }

            if (value.Decimals > 9)
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
            }

            if (value <= Weight.Zero)
            {
                throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
            }

            if (_specification?.Capacity1 != null && value > _specification.Capacity1)
            {
                throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                    _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
            }
        }
    }
}
