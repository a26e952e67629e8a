using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.Internal
{
    /// <summary>
    /// The settings of the internal ABA repeatability test: which built-in weights are loaded
    /// and how many series are run.
    /// </summary>
    public class InternalRepeatabilityAbaBaseTestSettings : RepeatabilityAbaTestSettings
    {
        private EInternalWeightsSelection _internalWeightsSelection = EInternalWeightsSelection.WeightBoth;
        private int _numberOfSeries = 1;

        public EInternalWeightsSelection InternalWeightsSelection
        {
            get { return _internalWeightsSelection; }
            set
            {
                _internalWeightsSelection = value;
                RaisePropertyChanged(nameof(InternalWeightsSelection));
            }
        }

        /// <summary>
        /// The number of built-in weights the balance has; read from the balance.
        /// </summary>
        public int NumberOfBalanceInternalWeights { get; set; }

        public int NumberOfSeries
        {
            get { return _numberOfSeries; }
            set
            {
                _numberOfSeries = value;
                RaisePropertyChanged(nameof(NumberOfSeries));
            }
        }

        /// <summary>
        /// A reading below a tenth of the test weight counts as the unloaded pan.
        /// </summary>
        public Weight UnloadRange
        {
            get { return TestWeight == null ? Weight.Zero : new Weight(TestWeight.Gram * 0.1m); }
        }

        public override void ResetToDefaults()
        {
            InternalWeightsSelection = EInternalWeightsSelection.WeightBoth;
            NumberOfSeries = 1;
            base.ResetToDefaults();
        }
    }
}
