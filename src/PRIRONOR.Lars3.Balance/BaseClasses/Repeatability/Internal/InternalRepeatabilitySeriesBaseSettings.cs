namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// The settings of the internal repeatability series test: the number of series and the delay
    /// in hours before the first one starts.
    /// </summary>
    public class InternalRepeatabilitySeriesBaseSettings : InternalRepeatabilityBaseSettings
    {
        private int _numberOfSeries = 1;
        private int _startDelay;

        public int NumberOfSeries
        {
            get { return _numberOfSeries; }
            set
            {
                _numberOfSeries = value;
                RaisePropertyChanged(nameof(NumberOfSeries));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        /// <summary>
        /// In hours; 0 starts at once.
        /// </summary>
        public int StartDelay
        {
            get { return _startDelay; }
            set
            {
                _startDelay = value;
                RaisePropertyChanged(nameof(StartDelay));
                RaisePropertyChanged(nameof(HasModifications));
            }
        }

        public override bool HasModifications
        {
            get { return base.HasModifications || _numberOfSeries != 1 || _startDelay != 0; }
        }

        public override void ResetToDefaults()
        {
            NumberOfSeries = 1;
            StartDelay = 0;
            base.ResetToDefaults();
        }
    }
}
