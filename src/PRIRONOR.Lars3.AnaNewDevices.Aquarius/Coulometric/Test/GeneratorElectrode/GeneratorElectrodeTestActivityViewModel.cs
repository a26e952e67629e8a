using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode
{
    /// <summary>
    /// View model of the generator electrode workflow test; instructions and view come from its base.
    /// </summary>
    public class GeneratorElectrodeTestActivityViewModel : GeneratorElectrodeTestBaseActivityViewModel
    {
        public GeneratorElectrodeTestActivityViewModel(GeneratorElectrodeTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
