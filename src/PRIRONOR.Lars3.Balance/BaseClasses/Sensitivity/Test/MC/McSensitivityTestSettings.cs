using PRIRONOR.Lars3.Balance.Specification;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC
{
    /// <summary>
    /// The settings of a mass comparator sensitivity test: besides the base settings the
    /// stabilization time per reading (seconds, from the specification) and whether the timer
    /// starts by itself once the weight is detected.
    /// </summary>
    public class McSensitivityTestSettings : SensitivityTestBaseSettings
    {
        private int _stabilizationTime;
        private AutoStart _autoStartSelection = AutoStart.Active;

        public int StabilizationTime
        {
            get { return _stabilizationTime; }
            set
            {
                _stabilizationTime = value;
                RaisePropertyChanged(nameof(StabilizationTime));
            }
        }

        public AutoStart AutoStartSelection
        {
            get { return _autoStartSelection; }
            set
            {
                _autoStartSelection = value;
                RaisePropertyChanged(nameof(AutoStartSelection));
            }
        }

        public override bool HasModifications
        {
            get
            {
                var mcSpecification = Specification as IMcSensitivityTestSpecification;
                return base.HasModifications
                    || (mcSpecification != null && _stabilizationTime != mcSpecification.StabilizationTime)
                    || _autoStartSelection != AutoStart.Active;
            }
        }

        public override void ResetToDefaults()
        {
            var mcSpecification = Specification as IMcSensitivityTestSpecification;
            if (mcSpecification != null)
            {
                StabilizationTime = mcSpecification.StabilizationTime;
            }

            AutoStartSelection = AutoStart.Active;
            base.ResetToDefaults();
        }
    }
}
