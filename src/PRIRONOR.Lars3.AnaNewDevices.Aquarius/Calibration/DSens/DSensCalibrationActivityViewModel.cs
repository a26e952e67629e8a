/*
 * Adapts the calibration base view model to DSens. Both the resistor box and multimeter lists are
 * shown, and the instruction texts come from the DSens-specific AquariusText resources.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    public class DSensCalibrationActivityViewModel : CalibrationBaseActivityViewModel
    {
        public override bool ShowResistorBoxList => true;

        public override bool ShowMultiMeterList => true;

        protected override string CalibrationInstruction => AquariusText.DSensCalibrationInstruction;

        protected override string ModuleNotInDsmInstruction => AquariusText.ConnectedDSensDoesNotExistInDsm;

        protected override string ModuleHasDifferentCustomerIdInstruction => AquariusText.ConnectedDSensHasDifferentCustomerId;

        /// <summary>
        /// Takes the concrete DSens activity, so this view model can only be paired with that
        /// activity.
        /// </summary>
        public DSensCalibrationActivityViewModel(DSensCalibrationActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
