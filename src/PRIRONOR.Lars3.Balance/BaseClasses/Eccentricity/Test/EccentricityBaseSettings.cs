using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    /// <summary>
    /// The settings of an eccentricity run. The defaults come from the specification: its
    /// reference weight as test weight, its tolerance and its number of points.
    /// </summary>
    public class EccentricityBaseSettings : ObservableObject, IEccentricityBaseSettings
    {
        /// <summary>
        /// A reading within a tenth of the test weight of the reference counts as the test weight
        /// on the pan.
        /// </summary>
        private const decimal DefaultTargetWeightTolerance = 0.1m;

        private IEccentricitySpecification _specification;
        private Weight _testWeight;
        private Weight _tolerance;
        private Weight _referenceCenterWeight;
        private Unit _measurementUnit = Unit.Gram;

        /// <summary>
        /// Setting a specification applies its defaults.
        /// </summary>
        public IEccentricitySpecification Specification
        {
            get { return _specification; }
            set
            {
                _specification = value;
                RaisePropertyChanged(nameof(Specification));
                ResetToDefaults();
            }
        }

        /// <summary>
        /// The specification for the range checks of derived settings.
        /// </summary>
        protected IEccentricitySpecification BaseSpecification => _specification;

        /// <summary>
        /// The stored test weight, for derived settings that check a value before they store it
        /// (they raise the change themselves).
        /// </summary>
        protected Weight TestWeightBase
        {
            get { return _testWeight; }
            set { _testWeight = value; }
        }

        /// <summary>
        /// The stored tolerance, for derived settings that check a value before they store it.
        /// </summary>
        protected Weight ToleranceBase
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        public virtual Weight TestWeight
        {
            get { return _testWeight; }
            set
            {
                _testWeight = value;
                RaisePropertyChanged(nameof(TestWeight));
            }
        }

        public virtual Weight Tolerance
        {
            get { return _tolerance; }
            set
            {
                _tolerance = value;
                RaisePropertyChanged(nameof(Tolerance));
            }
        }

        /// <summary>
        /// The centre reading the positions are compared with; the test weight until the centre
        /// reference is weighed.
        /// </summary>
        public Weight ReferenceCenterWeight
        {
            get { return _referenceCenterWeight ?? _testWeight; }
            set
            {
                _referenceCenterWeight = value;
                RaisePropertyChanged(nameof(ReferenceCenterWeight));
            }
        }

        public virtual int NumberOfTestsRequested => _specification?.Points ?? 0;

        public decimal TargetWeightTolerance => DefaultTargetWeightTolerance;

        public Unit MeasurementUnit => _measurementUnit;

        /// <summary>
        /// True when test weight or tolerance differ from the specification.
        /// </summary>
        public virtual bool HasModifications
        {
            get
            {
                if (_specification == null)
                {
                    return false;
                }

                return !SameWeight(_testWeight, _specification.ReferenceWeight) || !SameWeight(_tolerance, _specification.ToleranceWeight);
            }
        }

        public virtual void ResetToDefaults()
        {
            if (_specification != null)
            {
                TestWeight = _specification.ReferenceWeight;
                Tolerance = _specification.ToleranceWeight;
            }

            ReferenceCenterWeight = null;
            RaisePropertyChanged(nameof(NumberOfTestsRequested));
            RaisePropertyChanged(nameof(HasModifications));
        }

        public void SetMeasurementUnit(Unit unit)
        {
            if (unit != _measurementUnit)
            {
                _measurementUnit = unit;
                RaisePropertyChanged(nameof(MeasurementUnit));
            }
        }

        private static bool SameWeight(Weight a, Weight b)
        {
            return a == null ? b == null : b != null && a.Gram == b.Gram;
        }
    }
}
