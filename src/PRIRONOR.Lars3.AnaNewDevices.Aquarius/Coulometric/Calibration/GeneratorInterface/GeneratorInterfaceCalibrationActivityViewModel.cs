/*
 * Configures the shared calibration view model for the generator interface. It shows the
 * multimeter list and supplies the localized instruction, missing-module and customer ID messages.
 * The base class decides when each message is shown.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    public class GeneratorInterfaceCalibrationActivityViewModel : CalibrationBaseActivityViewModel
    {
        protected override string ChecklistServiceManualNumber { get { return "ChecklistServiceManualNumber"; } }

        /// <summary>
        /// The multimeter list is shown because it is the only calibration tool this activity uses.
        /// </summary>
        public override bool ShowMultiMeterList { get { return true; } }

        protected override string CalibrationInstruction { get { return AquariusText.GeneratorInterfaceCalibrationInstruction; } }
        /// <summary>
        /// Same missing-module and customer ID texts as the adjustment screen uses.
        /// </summary>
        protected override string ModuleNotInDsmInstruction { get { return AquariusText.ConnectedGeneratorElectrodeDoesNotExistInDsm; } }
        protected override string ModuleHasDifferentCustomerIdInstruction { get { return AquariusText.ConnectedGeneratorElectrodeHasDifferentCustomerId; } }

        public GeneratorInterfaceCalibrationActivityViewModel(GeneratorInterfaceCalibrationActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
