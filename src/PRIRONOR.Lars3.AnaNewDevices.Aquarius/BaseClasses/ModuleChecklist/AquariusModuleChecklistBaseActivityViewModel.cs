/*
 * Chooses the instruction shown in the Aquarius module checklist. A warning for connected modules
 * that are missing from the DSM takes precedence, then a warning for modules whose customer id
 * differs, and otherwise the base instruction is shown. The warning text depends on the activity's
 * module type, and only Burette, DDrive, DSens and DPump have texts.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
    public abstract class AquariusModuleChecklistBaseActivityViewModel : AnaNewDevices.CommonBaseClasses.Checklist.ModuleChecklist.ModuleChecklistBaseActivityViewModel
    {
        #region Fields

        private readonly AquariusModuleChecklistBaseActivity _activity;

        #endregion

        #region Constructors

        public AquariusModuleChecklistBaseActivityViewModel(AquariusModuleChecklistBaseActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }

        #endregion

        #region Public Constant Methods

        /// <summary>
        /// The checks run in order, so a Burette that is both missing from the DSM and carries
        /// another customer id shows only the DSM warning. For a module type outside the four
        /// listed, infoText stays empty, no warning is built, and the next check or the base
        /// instruction applies.
        /// </summary>
        public override PRIRONOR.Lars3.Style.Controls.Instruction Instruction
        {
            get
            {
                if (!_activity.ModulesAreInDsm)
                {
                    string infoText = string.Empty;

                    switch (_activity.ModuleType)
                    {
                        case ModuleType.Burette:
                            infoText = AquariusText.ConnectedBuretteDoesNotExistInDsm;
                            break;
                        case ModuleType.DDrive:
                            infoText = AquariusText.ConnectedDDriveDoesNotExistInDsm;
                            break;
                        case ModuleType.DSens:
                            infoText = AquariusText.ConnectedDSensDoesNotExistInDsm;
                            break;
                        case ModuleType.DPump:
                            infoText = AquariusText.ConnectedDPumpDoesNotExistInDsm;
                            break;
                    }

                    // The warning is built from the module-specific text together with the
                    // existing InstructionText, marked with the Warning character.
                    if (infoText != string.Empty)
                        return new PRIRONOR.Lars3.Style.Controls.Instruction(infoText, InstructionText, InstructionCharacter.Warning);
                }

                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    var infoText = string.Empty;

                    switch (_activity.ModuleType)
                    {
                        case ModuleType.Burette:
                            infoText = AquariusText.ConnectedBuretteHasDifferentCustomerId;
                            break;
                        case ModuleType.DDrive:
                            infoText = AquariusText.ConnectedDDriveHasDifferentCustomerId;
                            break;
                        case ModuleType.DSens:
                            infoText = AquariusText.ConnectedDSensHasDifferentCustomerId;
                            break;
                        case ModuleType.DPump:
                            infoText = AquariusText.ConnectedDPumpHasDifferentCustomerId;
                            break;
                    }

                    if (infoText != string.Empty)
                        return new PRIRONOR.Lars3.Style.Controls.Instruction(infoText, InstructionText, InstructionCharacter.Warning);
                }

                return base.Instruction;
            }
        }

        #endregion
    }
}
