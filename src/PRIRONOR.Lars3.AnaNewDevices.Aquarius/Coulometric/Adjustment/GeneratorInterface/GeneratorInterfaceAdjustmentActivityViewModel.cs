/*
 * Supplies the adjustment screen's instruction text and remark setting on top of the shared
 * checklist view model. The Instruction getter reads the activity's running state and its module
 * checks on each call. It picks one message set: running, module missing from DSM, customer ID
 * mismatch, or the normal prompt. The activity reference is kept so those checks can be read
 * directly, besides being handed to the base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface
{
    public class GeneratorInterfaceAdjustmentActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        #region Private members

        /// <summary>
        /// Typed reference to the same activity given to the base, kept so its module check
        /// properties can be read without casting.
        /// </summary>
        private readonly GeneratorInterfaceAdjustmentActivity _activity;

        #endregion Private members

        #region Public properties

        public override bool ShowRemarks { get { return true; } }

        #region Protected members

        protected override string ChecklistServiceManualNumber { get { return "ServiceManual"; } }

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so at most one warning reaches the
        /// user.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // While the test runs, the module warnings are not shown even if they would apply.
                if (IsTestRunning)
                {
                    return new Instruction(AquariusText.AdjustmentIsRunning, AquariusText.PerformAdjustmentAndReturnToLars);
                }

                // If a module is both missing from DSM and has another customer ID, only this
                // missing-module warning is shown.
                if (!_activity.ModulesAreInDsm)
                {
                    // Lines are joined with "\n" so the warning, the start prompt and the note
                    // appear as separate lines in one instruction.
                    return new Instruction(AquariusText.ConnectedGeneratorElectrodeDoesNotExistInDsm + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment + "\n" + AquariusText.AfterAGeneratorInterfaceAdjustmentNote, AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Warning);
                }
                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    return new Instruction(AquariusText.ConnectedGeneratorElectrodeHasDifferentCustomerId + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment + "\n" + AquariusText.AfterAGeneratorInterfaceAdjustmentNote, AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Warning);
                }

                // Normal case: the same start prompt and note as the warnings, without the warning
                // character.
                return new Instruction(AquariusText.ClickAdjustmentButtonToStartAdjustment + "\n" + AquariusText.AfterAGeneratorInterfaceAdjustmentNote, AquariusText.AfterAdjustmentsClickFinish);
            }
        }

        #endregion Protected members

        #endregion Public properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratorInterfaceAdjustmentActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">Activity</param>
        /// <param name="mediaManager">Media manager</param>
        public GeneratorInterfaceAdjustmentActivityViewModel(GeneratorInterfaceAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }
        #endregion Constructor
    }
}
