using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.Specification;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC
{
    /// <summary>
    /// The settings of the mass comparator eccentricity test: the centre is weighed before and
    /// after each of the four off-centre positions, and every weighing waits the stabilization
    /// time of the specification.
    /// </summary>
    public class McEccentricityTestSettings : EccentricityBaseSettings
    {
        private const int CenterAndOffCenterWeighings = 9;

        private AutoStart _autoStartSelection = AutoStart.Active;
        private PanType _panTypeSelection = PanType.Standard;

        public override int NumberOfTestsRequested => Specification == null ? 0 : CenterAndOffCenterWeighings;

        /// <summary>
        /// In seconds.
        /// </summary>
        public int StabilizationTime => (Specification as IMcEccentricitySpecification)?.StabilizationTime ?? 0;

        public AutoStart AutoStartSelection
        {
            get { return _autoStartSelection; }
            set
            {
                _autoStartSelection = value;
                RaisePropertyChanged(nameof(AutoStartSelection));
            }
        }

        public PanType PanTypeSelection
        {
            get { return _panTypeSelection; }
            set
            {
                _panTypeSelection = value;
                RaisePropertyChanged(nameof(PanTypeSelection));
            }
        }

        public override bool HasModifications => base.HasModifications || _autoStartSelection != AutoStart.Active || _panTypeSelection != PanType.Standard;

        public override void ResetToDefaults()
        {
            AutoStartSelection = AutoStart.Active;
            PanTypeSelection = PanType.Standard;
            base.ResetToDefaults();
            RaisePropertyChanged(nameof(StabilizationTime));
        }
    }
}
