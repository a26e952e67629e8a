/*
 * View model for the single-module electrode test; it takes the concrete single-module activity
 * and otherwise defers to GeneratorElectrodeTestBaseActivityViewModel.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule
{
    public class GeneratorElectrodeTestSingleModuleActivityViewModel : GeneratorElectrodeTestBaseActivityViewModel
    {
        public GeneratorElectrodeTestSingleModuleActivityViewModel(
            GeneratorElectrodeTestSingleModuleActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
