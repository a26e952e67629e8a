using System;
using System.Globalization;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// The settings of a repeatability test. The defaults come from the specification: its
    /// reference weight as test weight, its tolerance and its number of points as number of
    /// tests; the weights are in the specification's unit.
    /// </summary>
    public class RepeatabilityBaseSettings : ObservableObject
    {
        private IRepeatabilitySpecification _specification;
        private Weight _testWeight;
        private Weight _tolerance;
        private int _numberOfTestsRequested;
        private int _numberOfPretestsRequested;

        public IRepeatabilitySpecification Specification
        {
            get { return _specification; }
            set
            {
                _specification = value;
                RaisePropertyChanged(nameof(Specification));
                RaisePropertyChanged(nameof(MeasurementUnit));
            }
        }

        /// <summary>
        /// The unit of the specification; gram while there is none.
        /// </summary>
        public Unit MeasurementUnit => _specification?.Unit ?? Unit.Gram;

        public virtual Weight TestWeight
        {
            get { return _testWeight; }
            set
            {
                _testWeight = value;
                RaisePropertyChanged(nameof(TestWeight));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public Weight Tolerance
        {
            get { return _tolerance; }
            set
            {
                _tolerance = value;
                RaisePropertyChanged(nameof(Tolerance));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public int NumberOfTestsRequested
        {
            get { return _numberOfTestsRequested; }
            set
            {
                _numberOfTestsRequested = value;
                RaisePropertyChanged(nameof(NumberOfTestsRequested));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public int NumberOfPretestsRequested
        {
            get { return _numberOfPretestsRequested; }
            set
            {
                _numberOfPretestsRequested = value;
                RaisePropertyChanged(nameof(NumberOfPretestsRequested));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        /// <summary>
        /// True when the settings cannot be run: no test weight or tolerance.
        /// </summary>
        public bool HasErrors => TestWeight == null || Tolerance == null;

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

                return !SameWeight(_testWeight, _specification.ReferenceWeight)
                    || !SameWeight(_tolerance, _specification.ToleranceWeight)
                    || _numberOfTestsRequested != _specification.Points
                    || _numberOfPretestsRequested != NumberOfPretestsDefaultValue;
            }
        }

        protected virtual int NumberOfPretestsDefaultValue => 0;

        public virtual void ResetToDefaults()
        {
            if (_specification != null)
            {
                TestWeight = _specification.ReferenceWeight;
                Tolerance = _specification.ToleranceWeight;
                NumberOfTestsRequested = _specification.Points;
            }

            NumberOfPretestsRequested = NumberOfPretestsDefaultValue;
            RaisePropertyChanged(nameof(HasModifications));
        }

        /// <summary>
        /// The whole number the user typed (not negative); throws ArgumentException otherwise.
        /// </summary>
        public int GetIntFromString(string value)
        {
            int result;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result))
            {
                throw new ArgumentException(Text.ArgumentExceptionInputNotValid);
            }

            if (result < 0)
            {
                throw new ArgumentException(string.Format(Text.InputValueMustBeGreater, -1));
            }

            return result;
        }

        protected static bool SameWeight(Weight a, Weight b)
        {
            return a == null ? b == null : b != null && a.Gram == b.Gram;
        }
    }
}
