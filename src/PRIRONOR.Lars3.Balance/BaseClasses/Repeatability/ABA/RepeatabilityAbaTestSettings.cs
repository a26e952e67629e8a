using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    /// <summary>
    /// The settings of an ABA repeatability test: besides the base settings the ABA tolerance,
    /// the stabilization time per reading (seconds), the method and whether a reading starts by
    /// itself once the weight is detected. The ABA defaults come from the ABA specification.
    /// </summary>
    public class RepeatabilityAbaTestSettings : RepeatabilityBaseSettings
    {
        private Weight _toleranceAba;
        private int _stabilizationTime;
        private EMethod _methodSelection = EMethod.Aba;
        private EAutoStart _autoStartSelection;

        public RepeatabilityAbaTestSettings()
        {
            _autoStartSelection = AutoStartSelectionDefaultValue;
        }

        public Weight ToleranceAba
        {
            get { return _toleranceAba; }
            set
            {
                _toleranceAba = value;
                RaisePropertyChanged(nameof(ToleranceAba));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public int StabilizationTime
        {
            get { return _stabilizationTime; }
            set
            {
                _stabilizationTime = value;
                RaisePropertyChanged(nameof(StabilizationTime));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public EMethod MethodSelection
        {
            get { return _methodSelection; }
            set
            {
                _methodSelection = value;
                RaisePropertyChanged(nameof(MethodSelection));
            }
        }

        public EAutoStart AutoStartSelection
        {
            get { return _autoStartSelection; }
            set
            {
                _autoStartSelection = value;
                RaisePropertyChanged(nameof(AutoStartSelection));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        protected virtual EAutoStart AutoStartSelectionDefaultValue
        {
            get { return EAutoStart.Active; }
        }

        public override bool HasModifications
        {
            get
            {
                var abaSpecification = Specification as IRepeatabilityAbaSpecification;
                if (abaSpecification == null)
                {
                    return base.HasModifications;
                }

                return base.HasModifications
                    || !SameWeight(_toleranceAba, abaSpecification.ToleranceWeightAba)
                    || _stabilizationTime != abaSpecification.StabilizationTime
                    || _autoStartSelection != AutoStartSelectionDefaultValue;
            }
        }

        public override void ResetToDefaults()
        {
            var abaSpecification = Specification as IRepeatabilityAbaSpecification;
            if (abaSpecification != null)
            {
                ToleranceAba = abaSpecification.ToleranceWeightAba;
                StabilizationTime = abaSpecification.StabilizationTime;
            }

            MethodSelection = EMethod.Aba;
            AutoStartSelection = AutoStartSelectionDefaultValue;
            base.ResetToDefaults();
        }
    }
}
