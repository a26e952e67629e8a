namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// The settings of the internal repeatability test: which built-in weights are loaded, how a
    /// reading is released (on stability, or after the stabilization time in seconds) and the
    /// user's remarks.
    /// </summary>
    public class InternalRepeatabilityBaseSettings : RepeatabilityBaseSettings
    {
        private const int StabilizationTimeDefaultValue = 20;

        private EInternalWeightsSelection _internalWeightsSelection = EInternalWeightsSelection.WeightBoth;
        private EValueRelease _valueRelease = EValueRelease.Free;
        private int _stabilizationTime = StabilizationTimeDefaultValue;
        private string _settingsRemarks = string.Empty;

        public EInternalWeightsSelection InternalWeightsSelection
        {
            get { return _internalWeightsSelection; }
            set
            {
                _internalWeightsSelection = value;
                RaisePropertyChanged(nameof(InternalWeightsSelection));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        /// <summary>
        /// The number of built-in weights the balance has; read from the balance.
        /// </summary>
        public int NumberOfBalanceInternalWeights { get; set; }

        public EValueRelease ValueRelease
        {
            get { return _valueRelease; }
            set
            {
                _valueRelease = value;
                RaisePropertyChanged(nameof(ValueRelease));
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

        public string SettingsRemarks
        {
            get { return _settingsRemarks; }
            set
            {
                _settingsRemarks = value ?? string.Empty;
                RaisePropertyChanged(nameof(SettingsRemarks));
            }
        }

        public override bool HasModifications
        {
            get
            {
                return base.HasModifications
                    || _internalWeightsSelection != EInternalWeightsSelection.WeightBoth
                    || _valueRelease != EValueRelease.Free
                    || _stabilizationTime != StabilizationTimeDefaultValue;
            }
        }

        public override void ResetToDefaults()
        {
            InternalWeightsSelection = EInternalWeightsSelection.WeightBoth;
            ValueRelease = EValueRelease.Free;
            StabilizationTime = StabilizationTimeDefaultValue;
            SettingsRemarks = string.Empty;
            base.ResetToDefaults();
        }
    }
}
