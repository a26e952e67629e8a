using System;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// The settings of a sensitivity test. The defaults come from the specification: reference
    /// and conventional weight, tolerance and the weight class; the weights are in its unit.
    /// </summary>
    public class SensitivityTestBaseSettings : ObservableObject
    {
        private ISensitivitySpecification _specification;
        private Weight _referenceWeight;
        private Weight _conventionalWeight;
        private Weight _tolerance;
        private WeightClass _weightClass = WeightClass.Undefined;

        public ISensitivitySpecification Specification
        {
            get { return _specification; }
            set
            {
                _specification = value;
                RaisePropertyChanged(nameof(Specification));
                RaisePropertyChanged(nameof(MeasurementUnit));
            }
        }

        public Unit MeasurementUnit => _specification?.Unit ?? Unit.Gram;

        /// <summary>
        /// The decimals of the balance's readability.
        /// </summary>
        public int TestWeightD => _specification?.D1?.Decimals ?? 0;

        public Weight ReferenceWeight
        {
            get { return _referenceWeight; }
            set
            {
                _referenceWeight = value;
                RaisePropertyChanged(nameof(ReferenceWeight));
            }
        }

        public Weight ConventionalWeight
        {
            get { return _conventionalWeight; }
            set
            {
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

        /// <summary>
        /// True when a setting differs from its default.
        /// </summary>
        public virtual bool HasModifications
        {
            get
            {
                if (_specification == null)
                {
                    return false;
                }

                return !SameWeight(_referenceWeight, _specification.ReferenceWeight)
                    || !SameWeight(_tolerance, _specification.Tolerance)
                    || !SameWeight(_conventionalWeight, _specification.ConventionalWeight)
                    || _weightClass != DefaultWeightClass;
            }
        }

        public virtual void ResetToDefaults()
        {
            if (_specification != null)
            {
                ReferenceWeight = _specification.ReferenceWeight;
                Tolerance = _specification.Tolerance;
                ConventionalWeight = _specification.ConventionalWeight;
            }

            WeightClass = DefaultWeightClass;
        }

        /// <summary>
        /// The class the specification names; Undefined when it names none or an unknown one.
        /// </summary>
        private WeightClass DefaultWeightClass
        {
            get
            {
                WeightClass weightClass;
                return Enum.TryParse(_specification?.WeightClassString, true, out weightClass) ? weightClass : WeightClass.Undefined;
            }
        }

        private static bool SameWeight(Weight a, Weight b)
        {
            return a == null ? b == null : b != null && a.Gram == b.Gram;
        }
    }
}
