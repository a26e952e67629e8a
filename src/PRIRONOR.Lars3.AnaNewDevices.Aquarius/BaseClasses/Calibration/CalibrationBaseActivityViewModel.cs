/*
 * Turns a CalibrationBaseActivity's State into what the page shows: which tool lists are visible,
 * whether the tool picker or the calibration tests appear, the instruction text, and the Proceed
 * button's label and enabled state. Subclasses override the Show flags and supply the instruction
 * texts. Every activity property change re-raises the state-derived properties. Proceed forwards
 * to the activity and catches its exceptions.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public abstract class CalibrationBaseActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        #region Fields
        /// <summary>
        /// Shared by all instances; here it logs only exceptions from Proceed.
        /// </summary>
        private readonly static ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();
        private readonly CalibrationBaseActivity _activity;
        #endregion
        #region Properties
        protected override string ChecklistServiceManualNumber => nameof(AquariusText.CalibrationPreparationInstruction);
        protected abstract string CalibrationInstruction { get; }
        protected abstract string ModuleNotInDsmInstruction { get; }
        protected abstract string ModuleHasDifferentCustomerIdInstruction { get; }
        /// <summary>
        /// Each tool list stays hidden unless a subclass overrides its flag to return true.
        /// </summary>
        public virtual bool ShowMicrometerList => false;
        public virtual bool ShowMicrometerAdaptorList => false;
        public virtual bool ShowResistorBoxList => false;
        public virtual bool ShowMultiMeterList => false;
        public virtual bool ShowBuretteList10ML => false;
        public virtual bool ShowBuretteList5ML => false;
        public virtual bool ShowBuretteList2ML => false;
        public virtual bool ShowBalance => false;
        /// <summary>
        /// Tool selection and calibration tests depend on different states, so at most one of the
        /// two is true at a time.
        /// </summary>
        public bool ShowTools => _activity.State == CalibrationActivityState.SelectingCalibrationTools;
        public bool ShowCalibrationTests => _activity.State == CalibrationActivityState.Calibrating;
        public MicrometerDataList MicrometerDataList => _activity.CalibrationToolsDataList.MicrometerDataList;
        public MicrometerAdaptorDataList MicrometerAdaptorDataList => _activity.CalibrationToolsDataList.MicrometerAdaptorDataList;
        public ResistorBoxDataList ResistorBoxDataList => _activity.CalibrationToolsDataList.ResistorBoxDataList;
        public MultiMeterDataList MultiMeterDataList => _activity.CalibrationToolsDataList.MultiMeterDataList;
        public BuretteDataList BuretteDataList => _activity.CalibrationToolsDataList.BuretteDataList;
        public BalanceData BalanceData => _activity.BalanceServiceTool.BalanceData;
        public override Instruction Instruction
        {
            get
            {
                // Checks run in priority order and the first match wins. For example, a module
                // missing from DSM that also has a different customer ID shows only the DSM
                // warning.
                if (_activity.State == CalibrationActivityState.Error && _activity.MissingCalibrationToolError)
                {
                    return new Instruction(AquariusText.MissingCalibrationToolInstruction, InstructionCharacter.Negative);
                }
                if (IsTestRunning)
                    return new Instruction(AquariusText.CalibrationCurrentlyInProgress);

                // Warnings put the specific text on its own line above the normal calibration
                // instruction.
                if (!_activity.ModulesAreInDsm)
                    return new Instruction(ModuleNotInDsmInstruction + "\n" + CalibrationInstruction, AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Warning);

                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                    return new Instruction(ModuleHasDifferentCustomerIdInstruction + "\n" + CalibrationInstruction, AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Warning);

                return new Instruction(CalibrationInstruction, AquariusText.ClickFinishToEndTheTask);
            }
        }
        public override bool CanProceed()
        {
            // In Error the button stays enabled so the user can close the activity; Proceed then
            // raises completion.
            if (_activity.State == CalibrationActivityState.Error)
            {
                return true;
            }
            if (_activity.State == CalibrationActivityState.SelectingCalibrationTools)
            {
                // During tool selection the subclass decides; every other state falls back to the
                // base rule.
                return _activity.CalibrationToolsAreSelected;
            }
            return base.CanProceed();
        }

        #endregion
        public CalibrationBaseActivityViewModel(CalibrationBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
            _activity = activity;
            _activity.PropertyChanged += Activity_PropertyChanged;
        }
        /// <summary>
        /// Raised for every activity change, whichever property changed, because all three depend
        /// on State.
        /// </summary>
        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ShowTools));
            RaisePropertyChanged(nameof(ShowCalibrationTests));
            RaisePropertyChanged(nameof(ProceedLabel));
        }
        /// <summary>
        /// An async void method cannot be awaited by its caller, so every exception is handled
        /// here: cancellation is ignored and anything else is logged.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public override string ProceedLabel
        {
            get
            {
                // Shows Next while tools are being picked, because Proceed then moves on to
                // calibrating instead of finishing.
                if (_activity.State == CalibrationActivityState.SelectingCalibrationTools)
                    return AquariusText.Next;

                return base.ProceedLabel;
            }
        }
    }
}
