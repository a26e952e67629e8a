using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External
{
    /// <summary>
    /// The settings of the external repeatability test: besides the base settings the class of
    /// the test weight, an optional tare weight and whether the empty pan is read before each
    /// weighing.
    /// </summary>
    public class ExternalRepeatabilityBaseSettings : RepeatabilityBaseSettings
    {
        private Weight _tareWeight = Weight.Zero;
        private bool _isUsingZeroReading = true;
        private WeightClass _weightClass = WeightClass.Undefined;

        public Weight TareWeight
        {
            get { return _tareWeight; }
            set
            {
                _tareWeight = value ?? Weight.Zero;
                RaisePropertyChanged(nameof(TareWeight));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public bool IsUsingZeroReading
        {
            get { return _isUsingZeroReading; }
            set
            {
                _isUsingZeroReading = value;
                RaisePropertyChanged(nameof(IsUsingZeroReading));
                RaisePropertyChanged(nameof(HasModifications));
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
        /// The decimals of the balance's readability; a reading with fewer decimals is read
        /// coarser than the test is specified for.
        /// </summary>
        public int TestWeightD => Specification?.D1?.Decimals ?? 0;

        /// <summary>
        /// True when the model specifies a repeatability test in the fine (low load) range.
        /// </summary>
        public bool IsLowLoadAvailable()
        {
            return Specification?.RepRefWtValueFineRange != null;
        }

        public override bool HasModifications
        {
            get { return base.HasModifications || _tareWeight.Gram != 0 || !_isUsingZeroReading; }
        }

        public override void ResetToDefaults()
        {
            TareWeight = Weight.Zero;
            IsUsingZeroReading = true;
            WeightClass = WeightClass.Undefined;
            base.ResetToDefaults();
        }
    }
}
