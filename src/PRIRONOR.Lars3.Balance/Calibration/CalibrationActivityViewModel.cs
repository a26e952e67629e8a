/*
 * Drives the calibration screen as a view model over a CalibrationActivity, which owns the state,
 * the calibration lists and the saving. This class exposes the activity's data for binding, turns
 * its state into button labels, instructions and command availability, and keeps an editable
 * WeighingSetting in step with the selected calibration and the service tolerance profile. User
 * commands call into the activity through Proceed, Back, Reset, SetState and DeleteCalibration.
 * Each PropertyChanged from the activity comes back through _activity_PropertyChanged, which
 * refreshes commands and bound properties and then runs HandleStatus for state-specific work such
 * as filling dates, generating settings and saving. Selecting a calibration copies its certificate
 * fields and weighing settings into the view model, and the save states copy them back. Min-weigh
 * entries are checked by the MinWeighTextChanged setter, whose error flag gates Proceed in the
 * min-weigh state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Calibration
{
    public class CalibrationActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// One logger shared by all instances; it receives the debug entry from ErrorHandling and
        /// the errors caught in the handlers below.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        /// <summary>
        /// Holds the last value assigned to MinWeighTextChanged; the setter's checks run whatever
        /// that value is.
        /// </summary>
        private bool _minWeighTextChanged;
        private readonly IEventNotifier _eventNotifier;
        private readonly ICore _core;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Set true by the new-calibration command and false by both select commands; HandleStatus
        /// reads it to decide whether a fresh calibration is created and saved after the service
        /// tolerance profile is saved.
        /// </summary>
        private bool NewCalNeeded;
        /// <summary>
        /// The activity holds the state machine and the data; every pass-through property and
        /// command below reads or drives it.
        /// </summary>
        private readonly CalibrationActivity _activity;

        #region properties

        public string Name
        {
            get { return _activity.Name; }
        }

        public DelegateCommand OpenSopCommand { get; }

       
        #region properties of activity

        public bool IsAutoZeroEditable
        {
            get { return _activity.IsAutoZeroEditable; }
        }

        public bool IsPreselected
        {
            get { return _activity.IsPreselected; }
            set { _activity.IsPreselected = value; }
        }

        public bool DataChanged
        {
            get { return _activity.DataChanged; }
            set { _activity.DataChanged = value; }
        }

        #endregion

        /// <summary>
        /// Assigning any value re-runs the validation of all min-weigh entries in
        /// DispLinkedMinWeighGroups, so a view can trigger it on each text edit; the value is only
        /// stored at the end. DispLinkedMinWeighGroups must be non-null here, because a foreach
        /// over null throws.
        /// </summary>
        public bool MinWeighTextChanged
        {
            get { return _minWeighTextChanged; }
            set
            {
                // The warning is cleared first and only the third pass sets it again; it raises no
                // change notification of its own, so Instruction is raised explicitly below.
                HasMinWeighWarning = false;
                // hasError is not reset between groups: once one group has an error, every later
                // group skips both the range pass and the warning pass, and the error stays set.
                var hasError = false;
                // Each group goes through up to three passes: an empty-text check, a
                // parse-and-range check, and a safety-factor warning check.
                foreach (IMinWeighGroup group in DispLinkedMinWeighGroups)
                {
                    
                    foreach (IMinWeighSettings minWeighSetting in group.MinWeighSettingsList)
                    {
                        // An empty text counts as an error. Text that is not empty but cannot be
                        // parsed is flagged in the range pass below.
                        if (minWeighSetting.MinWeighMinimumWeight.Length < 1)
                        {
                            hasError = true;

                        }
                    }
                    // Range pass: each text must parse as a double in the current culture and lie
                    // within MinAllowedMinWeight to MaxAllowedMinWeight, both bounds included;
                    // with bounds 10 and 100, the text 100 passes, while 100.5 or abc sets the
                    // error.
                    if (hasError == false)
                    {
                        foreach (IMinWeighSettings minWeighSetting in group.MinWeighSettingsList)
                        {
                            double minimumWeight;
                            if (Double.TryParse(minWeighSetting.MinWeighMinimumWeight, out minimumWeight))
                            {
                                if (minimumWeight < minWeighSetting.MinAllowedMinWeight ||
                                    minimumWeight > minWeighSetting.MaxAllowedMinWeight)
                                {
                                    hasError = true;
                                }
                            }
                            else
                            {
                                hasError = true;
                            }
                        }
                    }

                    // Warning pass, run only while no error is set: a value above
                    // MaxAllowedMinWeight divided by MinWeighSafetyFactor is accepted but flagged;
                    // with a maximum of 100 and a factor of 2 the limit is 50, so 60 warns and 50
                    // does not.
                    if (hasError == false)
                    {
                        foreach (IMinWeighSettings minWeighSetting in group.MinWeighSettingsList)
                        {
                            double minimumWeight;
                            if (Double.TryParse(minWeighSetting.MinWeighMinimumWeight, out minimumWeight))
                            {
                                if (minimumWeight > (minWeighSetting.MaxAllowedMinWeight / minWeighSetting.MinWeighSafetyFactor))
                                {
                                    HasMinWeighWarning = true;
                                }
                            }
                        }
                    }
                }
                // Instruction reads HasMinWeighWarning to pick the warning text in the min-weigh
                // state, so it is refreshed after the passes. The error flag is set through its
                // property so that ProceedCommand, which observes it, re-evaluates CanProceed.
                RaisePropertyChanged("Instruction");
                HasMinWeighError = hasError;
                _minWeighTextChanged = value;
            }
        }

        /// <summary>
        /// Editable copy of the five weighing filter values the view binds to. It starts as a
        /// default instance, is refilled field by field from the selected calibration or the
        /// service tolerance profile, and is copied back into the calibration before saving.
        /// </summary>
        private WeighingSetting _weighingSetting = new WeighingSetting();

        public WeighingSetting WeighingSetting
        {
            get { return _weighingSetting; }
            set
            {
                _weighingSetting = value;
                RaisePropertyChanged(nameof(WeighingSetting));
            }
        }

        #region new/changed properties propery. for instructions

        private bool _hasMinWeighError;
        private bool _hasDescriptionError;

        private bool _isDeleteTextVisible;

        private ObservableCollection<IMinWeighGroup> _dispLinkedMinWeighGroups;

       
        /// <summary>
        /// ProceedCommand observes this property, and CanProceed blocks the min-weigh state while
        /// it is true.
        /// </summary>
        public bool HasMinWeighError
        {
            get
            {
                return _hasMinWeighError;
            }
            set
            {
                _hasMinWeighError = value;
                RaisePropertyChanged("HasMinWeighError");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; only the MinWeighTextChanged setter
        /// writes it, and Instruction reads it.
        /// </summary>
        public bool HasMinWeighWarning { get; set; }

        public bool HasDescriptionError
        {
            get { return _hasDescriptionError; }
            set
            {
                _hasDescriptionError = value;
                RaisePropertyChanged("HasDescriptionError");
            }
        }

        /// <summary>
        /// Set by the ActCalibration setter to whether the selected calibration is linked to a
        /// tolerance profile; it is false when nothing is selected.
        /// </summary>
        public bool IsDeleteTextVisible
        {
            get { return _isDeleteTextVisible; }
            set
            {
                _isDeleteTextVisible = value;
                RaisePropertyChanged("IsDeleteTextVisible");
            }
        }

        /// <summary>
        /// Copy of the activity's LinkedMinWeighGroups, rebuilt whenever the activity reports that
        /// property; the MinWeighTextChanged setter validates the entries of this copy.
        /// </summary>
        public ObservableCollection<IMinWeighGroup> DispLinkedMinWeighGroups
        {
            get
            {
                return _dispLinkedMinWeighGroups;
            }
            set
            {
                _dispLinkedMinWeighGroups = value;
                RaisePropertyChanged(nameof(DispLinkedMinWeighGroups));
            }
        }

        #endregion

        private ICalibration _actCalibration;

        /// <summary>
        /// The selected calibration; null means no selection. Commands and HandleStatus both read
        /// and replace it.
        /// </summary>
        public ICalibration ActCalibration
        {
            get
            {
                return _actCalibration;
            }
            set
            {
                // Interface references are compared by reference, so assigning the same object
                // again runs none of the steps below.
                if ((value != _actCalibration))
                {
                    _actCalibration = value;
                    // SelectionChanged runs before the notification, so the bound certificate and
                    // weighing fields already hold the new calibration's values when views
                    // refresh; with null those fields keep their previous values.
                    SelectionChanged();
                    RaisePropertyChanged(nameof(ActCalibration));
                    IsDeleteTextVisible = ActCalibration != null && _activity.IsToleranceProfileLinked(ActCalibration);
                    // The activity updates its enable and disable flags for the new selection,
                    // including when the selection is null.
                    _activity.UpdateEnableDisableProperties(ActCalibration);
                }
            }
        }

        private IMinWeighGroup _actMinWeighGroup;

        public IMinWeighGroup ActMinWeighGroup
        {
            get { return _actMinWeighGroup; }
            set
            {
                if (value != _actMinWeighGroup)
                {
                    _actMinWeighGroup = value;
                    RaisePropertyChanged(nameof(ActMinWeighGroup));
                }
            }
        }

        /// <summary>
        /// Stored through the base class's GetProperty and SetProperty under the registration made
        /// in the constructor; ProceedCommand observes it, as it does CertificateName.
        /// </summary>
        public string CertificateId
        {
            get
            {
                return GetProperty<string>();
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// The value is read back as ulong, matching the constructor's ulong registration. The
        /// getter and the registration have to agree on the stored type.
        /// </summary>
        public ulong CalibrationId
        {
            get
            {
                return GetProperty<ulong>();
            }
            set
            {
                SetProperty(value);
            }
        }


        public string CertificateName
        {
            get
            {
                return GetProperty<string>();
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// A new list of every AutoZero value, in declaration order, is built on each read.
        /// </summary>
        public IList<AutoZero> AutoZeroList
        {
            get { return Enum.GetValues(typeof(AutoZero)).Cast<AutoZero>().ToList(); }
        }

        /// <summary>
        /// The environment, weighing mode, value release and readability option lists come straight
        /// from the activity.
        /// </summary>
        public IList<EnvironmentMode> EnvironmentList
        {
            get { return _activity.EnvironmentModeList; }
        }

        public IList<WeighingMode> WeighingModesList
        {
            get { return _activity.WeighingModesList; }
        }

        public IList<ValueRelease> ValueReleaseList
        {
            get { return _activity.ValueReleaseList; }
        }
        public IList<Readability> ReadabilityList
        {
            get { return _activity.ReadabilitiesList; }
        }

        /// <summary>
        /// Like AutoZeroList, a new list of every CalibrationValidity value is built on each read.
        /// </summary>
        public IList<CalibrationValidity> CalibrationValidityList
        {
            get { return Enum.GetValues(typeof(CalibrationValidity)).Cast<CalibrationValidity>().ToList(); }
        }

        #endregion

        #region commands

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand UndoCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public DelegateCommand RepeatCommand { get; }
        public DelegateCommand NewCalibrationCommand { get; }
        public DelegateCommand DeleteCalibrationCommand { get; }
        public DelegateCommand SelectCalibrationCommand { get; }
        public DelegateCommand SelectCalibrationForEditingCommand { get; }
        public DelegateCommand SelectionChangedCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand PropertyMonitoringCommand { get; }
        public DelegateCommand MinWeighWeightErrorCommand { get; }
        public DelegateCommand WeighingSettingsSelectionChangedCommand { get; }

        
        #endregion

        #region xml lists for combobox

        public ReadOnlyObservableCollection<IToleranceProfile> ToleranceProfiles
        {
            get { return _activity.ToleranceProfiles; }
        }

        /// <summary>
        /// The activity's calibration list. It is re-raised when the activity reports
        /// ActivityCalibrations and after Reset, and CanBack and HandleStatus read its count.
        /// </summary>
        public ReadOnlyObservableCollection<ICalibration> Calibrations
        {
            get { return _activity.ActivityCalibrations; }
        }

        public ReadOnlyObservableCollection<IMinWeighSettings> MinWeighSettingsCollection
        {
            get { return _activity.MinWeighSettingsCollection; }
        }

        public ReadOnlyObservableCollection<IMinWeighGroup> MinWeighGroups
        {
            get
            {
                return _activity.MinWeighGroups;
            }
        }

        /// <summary>
        /// Name of the activity's current state value; it is re-raised on each state change.
        /// </summary>
        public string ActCalibrationStateName
        {
            get { return _activity.State.ToString(); }
        }

        #endregion

        #region request for interactivity

        /// <summary>
        /// Used both for the delete dialog and for the cancel dialog that Reset shows when there is
        /// unsaved data.
        /// </summary>
        public InteractionRequest<IConfirmation> DeleteConfirmationRequest { get; }
        public InteractionRequest<IConfirmation> SettingsChangedCommentRequest { get; }

        #endregion

        /// <summary>
        /// Proceed is allowed in a fixed set of waiting states, three of them with an extra
        /// condition: a calibration must be selected, the validation base must report no errors, or
        /// the min-weigh entries must be free of errors. States not listed, such as SwitchingMode,
        /// AwaitingFilterSettingsConfirmation or Finished, disable it.
        /// </summary>
        public bool CanProceed()
        {
            return _activity.State == CalibrationState.AwaitingNewCalibrationConfirmation
                    || _activity.State == CalibrationState.AwaitingNoDataFoundConfirmation
                    || _activity.State == CalibrationState.AwaitingWrongSelectionConfirmation
                     || (_activity.State == CalibrationState.AwaitingSelectionConfirmation && ActCalibration != null)
                     || _activity.State == CalibrationState.AwaitingStart
                     || _activity.State == CalibrationState.AwaitingEditExistingCalibrationConfirmation
                     || _activity.State == CalibrationState.AwaitingNewFilterSetConfirmation
                     || _activity.State == CalibrationState.AwaitingCalibrationPerformedConfirmation
                     || ((_activity.State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation) && !HasErrors)
                     || _activity.State == CalibrationState.AwaitingControlCalibrationDataConfirmation
                     || (_activity.State == CalibrationState.AwaitingMinWeighValidationConfirmation && !HasMinWeighError)
                     || _activity.State == CalibrationState.WaitForFinish
                     || _activity.State == CalibrationState.ReadyToFinish;
        }

        /// <summary>
        /// Marks the activity's data as modified; the command that runs this observes the selected
        /// calibration's certificate id and description.
        /// </summary>
        private void DoPropertyMonitoring()
        {
            _activity.AreDataModified = true;
        }

        public bool CanDelete()
        {
            return true;
        }

        public bool CanNew()
        {
            return true;
        }

        public bool CanSelect()
        {
            return true;
        }

        /// <summary>
        /// Reset is unavailable at the start, in both finishing states and in the wrong-selection
        /// state; every other state allows it.
        /// </summary>
        public bool CanReset()
        {
            return !(_activity.State == CalibrationState.AwaitingStart ||
                _activity.State == CalibrationState.WaitForFinish ||
                _activity.State == CalibrationState.ReadyToFinish ||
                _activity.State == CalibrationState.AwaitingWrongSelectionConfirmation);
        }

        /// <summary>
        /// Undo needs the activity to allow it and is never offered while a calibration is being
        /// chosen.
        /// </summary>
        public bool CanUndo()
        {
            return _activity.State != CalibrationState.AwaitingSelectionConfirmation && _activity.CanUndo();
        }
        /// <summary>
        /// Repeat is offered only in the ReadyToFinish state.
        /// </summary>
        public bool CanRepeat()
        {
            return _activity.State == CalibrationState.ReadyToFinish;
        }
        public bool CanMonitoring()
        {
            return true;
        }

        /// <summary>
        /// Back is offered from filter settings, from editing an existing calibration and from the
        /// performed confirmation. From a new filter set it needs at least one calibration; a null
        /// list counts as none, because the lifted comparison yields false.
        /// </summary>
        public bool CanBack()
        {
            return  _activity.State == CalibrationState.AwaitingFilterSettingsConfirmation
                || _activity.State == CalibrationState.AwaitingEditExistingCalibrationConfirmation
                || _activity.State == CalibrationState.AwaitingCalibrationPerformedConfirmation
                || (_activity.State == CalibrationState.AwaitingNewFilterSetConfirmation && Calibrations?.Count > 0);
        }

        /// <summary>
        /// Settings can be changed only while a calibration is being selected; this is re-raised on
        /// each state change.
        /// </summary>
        public bool CanChangeSettings
        {
            get
            {
                return _activity.State == CalibrationState.AwaitingSelectionConfirmation;
            }
        }

        /// <summary>
        /// Button text: Start at the start; Finish in the no-data, performed, ready, waiting and
        /// finished states; Next in every other state.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {

                    case CalibrationState.AwaitingStart:
                        {
                            return PRIRONOR.Lars3.Properties.Text.Start;
                        }
                    case CalibrationState.AwaitingNoDataFoundConfirmation:
                    case CalibrationState.AwaitingCalibrationPerformedConfirmation:
                    case CalibrationState.ReadyToFinish:
                    case CalibrationState.WaitForFinish:
                        {
                            return PRIRONOR.Lars3.Properties.Text.Finish;
                        }
                    case CalibrationState.Finished:
                        {
                            return PRIRONOR.Lars3.Properties.Text.Finish;
                        }
                    default:
                        {
                            return PRIRONOR.Lars3.Properties.Text.Next;
                        }
                }

            }
        }

        /// <summary>
        /// Builds a new Instruction from the current state on each read, and states without a case
        /// get an empty instruction. It is raised on each state change and after each min-weigh
        /// validation.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case CalibrationState.AwaitingStart:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.PleaseWait);
                        }
                    case CalibrationState.AwaitingSelectionConfirmation:
                    case CalibrationState.AwaitingNewCalibrationConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.SelectCalibrationToPrepareWithRecertification, PRIRONOR.Lars3.Balance.Properties.Text.ConfirmWithNextInstruction);
                        }
                    case CalibrationState.AwaitingNewFilterSetConfirmation:
                    case CalibrationState.AwaitingEditExistingCalibrationConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.SetWeighingFiltersAccordingToTheSurroundingCondition);
                        }
                    case CalibrationState.AwaitingFilterSettingsConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.SetWeighingFilters, PRIRONOR.Lars3.Balance.Properties.Text.ConfirmWithNextInstruction);
                        }
                    case CalibrationState.ReadyToFinish:
                    case CalibrationState.WaitForFinish:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.CalibrationDataLoaded);
                        }
                    case CalibrationState.SwitchingMode:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.SwitchingToUserModeInstruction);
                        }
                    case CalibrationState.AwaitingCalibrationPerformedConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.BalanceIsReadyForCalibration, PRIRONOR.Lars3.Balance.Properties.Text.FinishInstruction);
                        }
                    case CalibrationState.AwaitingCompleteCalibrationDataConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.EnterDataFromCalibrationCertificate, PRIRONOR.Lars3.Balance.Properties.Text.ClickNextToLoadTheData);
                        }
                    case CalibrationState.AwaitingControlCalibrationDataConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.CalibrationDataReadyToLoadOnTheBalance, PRIRONOR.Lars3.Balance.Properties.Text.ClickNextToLoadTheCalibrationDataOnTheBalance);
                        }
                    // The warning form appears when the last min-weigh validation found a value
                    // above the safety-factor limit without any error.
                    case CalibrationState.AwaitingMinWeighValidationConfirmation:
                        {
                            if (HasMinWeighWarning)
                                return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.RequiredSafetyFactorIsNotAchieved, PRIRONOR.Lars3.Balance.Properties.Text.ClickNextToCompleteTheCalibrationData, InstructionCharacter.Warning);

                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.CompleteCalibrationDataEnterTheMinWeighDataFromCalibrationCertificate, PRIRONOR.Lars3.Balance.Properties.Text.ClickNextToCompleteTheCalibrationData);
                        }
                    case CalibrationState.AwaitingNoDataFoundConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.ActualBalanceTypeNotFoundInMasterFile, PRIRONOR.Lars3.Balance.Properties.Text.ClickFinishToCloseTheActivity, InstructionCharacter.Error);
                        }
                    case CalibrationState.AwaitingWrongSelectionConfirmation:
                        {
                            return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.ReadabilityErrorMsg, PRIRONOR.Lars3.Balance.Properties.Text.ClickNextInstruction, InstructionCharacter.StopSign);
                        }

                }
                return new Instruction("");
            }
        }



        #region constructor

        /// <summary>
        /// Each dependency is required, and a null one throws ArgumentNullException with that
        /// parameter's name.
        /// </summary>
        public CalibrationActivityViewModel(CalibrationActivity activity, IEventNotifier eventNotifier, ICore core, IMediaManager mediaManager)
        {

            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException("eventNotifier");
            }

            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException("mediaManager");
            }

            _activity = activity;
            _eventNotifier = eventNotifier;
            _core = core;
            _mediaManager = mediaManager;

            // ProceedCommand re-evaluates CanProceed when the selection, the min-weigh error flag
            // or either certificate field changes, and also on each activity state change through
            // the handler below.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed).ObservesProperty(() => ActCalibration).ObservesProperty(() => HasMinWeighError).ObservesProperty(() => CertificateId).ObservesProperty(() => CertificateName);
            // The observed path runs through ActCalibration, so the command refreshes when the
            // selected calibration's certificate id or description changes.
            PropertyMonitoringCommand = new DelegateCommand(DoPropertyMonitoring, CanMonitoring).ObservesProperty(() => ActCalibration.CertificateId).ObservesProperty(() => ActCalibration.Description);
            UndoCommand = new DelegateCommand(Undo, CanUndo);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(Repeat, CanRepeat);
            // CanDelete returns true, so the observation only refreshes the button; the deletion
            // itself still asks for confirmation.
            DeleteCalibrationCommand = new DelegateCommand(DeleteCalibration, CanDelete).ObservesProperty(() => ActCalibration);
            NewCalibrationCommand = new DelegateCommand(NewCalibrationSelected, CanNew);

            SelectCalibrationCommand = new DelegateCommand(SelectCalibration, CanSelect);
            SelectCalibrationForEditingCommand = new DelegateCommand(SelectCalibrationForEditing, CanSelect);

            DeleteConfirmationRequest = new InteractionRequest<IConfirmation>();
            SettingsChangedCommentRequest = new InteractionRequest<IConfirmation>();
            // Commands created without a can-execute method stay enabled.
            SelectionChangedCommand = new DelegateCommand(SelectionChanged);

            MinWeighWeightErrorCommand = new DelegateCommand(ErrorHandling);

            OpenSopCommand = new DelegateCommand(OpenSop);
            WeighingSettingsSelectionChangedCommand = new DelegateCommand(WeighingSettingsSelectionChanged);

            BackCommand = new DelegateCommand(Back, CanBack);

            ActCalibration = null;

            // The three certificate properties are registered against the activity under their own
            // names, and each type here has to match what that property's getter reads back.
            RegisterProperty<string>(_activity, "CertificateId");
            RegisterProperty<string>(_activity, "CertificateName");
            RegisterProperty<ulong>(_activity, "CalibrationId");

            // Subscribed last, after every command exists, because the handler calls
            // RaiseCanExecuteChanged on them.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }
        /// <summary>
        /// A filter change marks unsaved weighing settings only while a new filter set or an
        /// existing calibration's filters are being edited; in other states the change is not
        /// recorded.
        /// </summary>
        private void WeighingSettingsSelectionChanged()
        {
            if (_activity.State == CalibrationState.AwaitingNewFilterSetConfirmation || _activity.State == CalibrationState.AwaitingEditExistingCalibrationConfirmation)
                _activity.HasUnsavedWeighingSettingsData = true;
        }

        /// <summary>
        /// Writes one debug log entry and nothing else.
        /// </summary>
        private void ErrorHandling()
        {
            Logger.Debug("in calibration activity view model Errorhandling");
        }
        #endregion

        #region event-handler

        /// <summary>
        /// Forwards activity changes. A state change refreshes six commands and the state-dependent
        /// properties, list changes re-raise the matching view-model properties, and
        /// LinkedMinWeighGroups is copied into a new collection. HandleStatus then runs after every
        /// activity property change, not only after state changes, so its state-specific steps can
        /// run more than once per state.
        /// </summary>
        private async void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            switch (e.PropertyName)
            {
                case nameof(CalibrationActivity.State):
                    {
                        ProceedCommand.RaiseCanExecuteChanged();
                        UndoCommand.RaiseCanExecuteChanged();
                        ResetCommand.RaiseCanExecuteChanged();
                        RepeatCommand.RaiseCanExecuteChanged();
                        BackCommand.RaiseCanExecuteChanged();
                        SelectionChangedCommand.RaiseCanExecuteChanged();
                        RaisePropertyChanged(nameof(ActCalibrationStateName));
                        RaisePropertyChanged(nameof(Instruction));
                        RaisePropertyChanged(nameof(ProceedLabel));
                        RaisePropertyChanged(nameof(CanChangeSettings));
                        break;
                    }
                case nameof(CalibrationActivity.ActivityCalibrations):
                    {
                        RaisePropertyChanged(nameof(Calibrations));
                        break;
                    }
                case nameof(CalibrationActivity.ToleranceProfiles):
                    {
                        RaisePropertyChanged(nameof(ToleranceProfiles));
                        break;
                    }
                case nameof(CalibrationActivity.MinWeighSettingsCollection):
                    {
                        RaisePropertyChanged(nameof(MinWeighSettingsCollection));
                        break;
                    }
                case nameof(CalibrationActivity.MinWeighGroups):
                    {
                        RaisePropertyChanged(nameof(MinWeighGroups));
                        break;
                    }
                case nameof(CalibrationActivity.LinkedMinWeighGroups):
                    {
                        // A new collection replaces the old one, so bindings and later min-weigh
                        // validation see the activity's current groups.
                        DispLinkedMinWeighGroups =
                            new ObservableCollection<IMinWeighGroup>(_activity.LinkedMinWeighGroups);
                        break;
                    }
            }
            // The handler is async void, so exceptions from HandleStatus are caught here and do
            // not reach the code that raised the event.
            try
            {
                await HandleStatus();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Runs the work tied to the current activity state. The checks are separate ifs that each
        /// re-read the state, so in the min-weigh state both of its blocks run.
        /// </summary>
        private async Task HandleStatus()
        {
            // A new filter set starts from the service tolerance profile's settings, and a
            // calibration is created if none is selected.
            if (_activity.State == CalibrationState.AwaitingNewFilterSetConfirmation)
            {
                GenerateWeighingSettings();
            }

            // Pre-fills the dates: today becomes the calibration date, and the last day of the
            // same month one year later becomes the due date, so any day in April gives 30 April
            // of the next year. A calibration must be selected in this state.
            if (_activity.State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation)
            {
                ActCalibration.CalibrationDate = DateTime.Today;
                var nextCalDate = DateTime.Today.AddYears(1);
                var daysInMonth = DateTime.DaysInMonth(nextCalDate.Year, nextCalDate.Month);
                ActCalibration.NextCalibrationDueDate = new DateTime(nextCalDate.Year, nextCalDate.Month, daysInMonth);
                RaisePropertyChanged(nameof(ActCalibration));

            }
            // Proceed stays blocked in the min-weigh state until MinWeighTextChanged is assigned
            // and finds no error.
            if (_activity.State == CalibrationState.AwaitingMinWeighValidationConfirmation)
            {
                HasMinWeighError = true;
            }

            if (_activity.State == CalibrationState.AwaitingMinWeighValidationConfirmation)
            {
                GenerateWeighingSettings();
            }

            // Saves the edited WeighingSetting as the service tolerance profile and reloads it.
            // The reloaded values are copied back into WeighingSetting and into the selected
            // calibration, and that calibration is then saved.
            if (_activity.State == CalibrationState.AwaitingSaveServiceToleranceProfile)
            {
                try
                {
                    await _activity.SaveServiceToleranceProfileAsync(WeighingSetting);
                    await _activity.ReloadServiceToleranceProfile();
                    WeighingSetting.WeighingMode = _activity.ServiceToleranceProfile.WeighingSetting.WeighingMode;
                    WeighingSetting.AutoZero = _activity.ServiceToleranceProfile.WeighingSetting.AutoZero;
                    WeighingSetting.EnvironmentMode = _activity.ServiceToleranceProfile.WeighingSetting.EnvironmentMode;
                    WeighingSetting.Readability = _activity.ServiceToleranceProfile.WeighingSetting.Readability;
                    WeighingSetting.ValueRelease = _activity.ServiceToleranceProfile.WeighingSetting.ValueRelease;
                    RaisePropertyChanged(nameof(WeighingSetting));
                   
                    ActCalibration.WeighingSetting.EnvironmentMode = WeighingSetting.EnvironmentMode;
                    ActCalibration.WeighingSetting.AutoZero = WeighingSetting.AutoZero;
                    ActCalibration.WeighingSetting.Readability = WeighingSetting.Readability;
                    ActCalibration.WeighingSetting.ValueRelease = WeighingSetting.ValueRelease;
                    ActCalibration.WeighingSetting.WeighingMode = WeighingSetting.WeighingMode;

                    // A fresh calibration is made when the user chose a new one or the list is
                    // empty. Assigning it runs SelectionChanged, which copies its settings into
                    // WeighingSetting, and the lines below then give it the profile's settings and
                    // placeholder certificate fields.
                    if (NewCalNeeded || Calibrations?.Count == 0)
                    {
                        ActCalibration = _activity.CreateNewCalibration();
                        ActCalibration.WeighingSetting.EnvironmentMode = _activity.ServiceToleranceProfile.WeighingSetting.EnvironmentMode;
                        ActCalibration.WeighingSetting.AutoZero = _activity.ServiceToleranceProfile.WeighingSetting.AutoZero;
                        ActCalibration.WeighingSetting.Readability = _activity.ServiceToleranceProfile.WeighingSetting.Readability;
                        ActCalibration.WeighingSetting.ValueRelease = _activity.ServiceToleranceProfile.WeighingSetting.ValueRelease;
                        ActCalibration.WeighingSetting.WeighingMode = _activity.ServiceToleranceProfile.WeighingSetting.WeighingMode;
                        // The certificate id becomes NA followed by a space and a non-negative
                        // random integer, for example NA 51234, and the description becomes NA.
                        Random rnd = new Random();
                        ActCalibration.CertificateId = "NA " + rnd.Next().ToString();
                        ActCalibration.Description = "NA";

                    }
                    await _activity.SaveCalibrationAsync2(ActCalibration);

                }
                catch (ConnectorException ce)
                {
                    // A connector failure asks for a connection and ends HandleStatus, which skips
                    // the load step below; any other exception is only logged.
                    _eventNotifier.Publish(new ConnectionRequiredEvent());
                    Logger.Error(ce);
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            // Before loading, the edited filter values and the certificate id and name are written
            // into the selected calibration, which is then saved.
            if (_activity.State == CalibrationState.AwaitingLoadingCalibrationDataConfirmation)
            {
                ActCalibration.WeighingSetting.EnvironmentMode = WeighingSetting.EnvironmentMode;
                ActCalibration.WeighingSetting.AutoZero = WeighingSetting.AutoZero;
                ActCalibration.WeighingSetting.Readability = WeighingSetting.Readability;
                ActCalibration.WeighingSetting.ValueRelease = WeighingSetting.ValueRelease;
                ActCalibration.WeighingSetting.WeighingMode = WeighingSetting.WeighingMode;
                ActCalibration.CertificateId = CertificateId;
                ActCalibration.Description = CertificateName;
                try
                {
                    // A failed save is logged here, but the screen gives no feedback.
                    await _activity.SaveCalibrationAsync(ActCalibration);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }


            }
        }

        #endregion

        #region handle commands

        /// <summary>
        /// Proceed needs a connected core; otherwise it publishes a ConnectionRequiredEvent and
        /// leaves the activity unchanged. The activity is given its current state to advance from.
        /// </summary>
        private void Proceed()
        {
            if (_core.CoreState != CoreState.Connected)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                return;
            }
            _activity.Proceed(_activity.State);
        }

        /// <summary>
        /// Copies the selected calibration's certificate id, id and description into the registered
        /// properties, and its weighing settings into WeighingSetting field by field, keeping the
        /// same instance for bindings. With no selection nothing changes. SelectionChangedCommand
        /// also runs this.
        /// </summary>
        private void SelectionChanged()
        {
            if (ActCalibration != null)
            {
                CertificateId = ActCalibration.CertificateId;
                CalibrationId = ActCalibration.Id;
                CertificateName = ActCalibration.Description;
            }

            //update weighing settings
            if (ActCalibration?.WeighingSetting != null)
            {
                WeighingSetting.WeighingMode = ActCalibration.WeighingSetting.WeighingMode;
                WeighingSetting.AutoZero = ActCalibration.WeighingSetting.AutoZero;
                WeighingSetting.EnvironmentMode = ActCalibration.WeighingSetting.EnvironmentMode;
                WeighingSetting.Readability = ActCalibration.WeighingSetting.Readability;
                WeighingSetting.ValueRelease = ActCalibration.WeighingSetting.ValueRelease;
                RaisePropertyChanged(nameof(WeighingSetting));
    
    

            }
        }

        /// <summary>
        /// Asks for confirmation and deletes the selected calibration only when the user accepts,
        /// then clears the selection. Errors inside the callback are logged there, because the
        /// async callback runs apart from the outer try.
        /// </summary>
        private void DeleteCalibration()
        {
            try
            {
                DeleteConfirmationRequest.Raise(
                    new Confirmation(Confirmation.ConfirmationMode.AcceptDecline)
                    {
                        Title = Properties.Text.DeleteCalibration,
                        Content = Properties.Text.CalibratonWillBeDeleted
                    },
                    async r =>
                    {
                        if (r.Confirmed)
                        {
                            try
                            {
                                await _activity.DeleteCalibration(ActCalibration);
                                ActCalibration = null;
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex);
                            }
                        }

                    });
            }

            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Fills WeighingSetting from the service tolerance profile. With updateActCalibration
        /// true, the values are copied into the selected calibration, and one is created first if
        /// none is selected; with false the selection is cleared, as Reset needs.
        /// </summary>
        private void GenerateWeighingSettings(bool updateActCalibration = true)
        {
            if (_activity.ServiceToleranceProfile != null && _activity.ServiceToleranceProfile.WeighingSetting != null)
            {
               
                WeighingSetting.WeighingMode = _activity.ServiceToleranceProfile.WeighingSetting.WeighingMode;
                WeighingSetting.AutoZero = _activity.ServiceToleranceProfile.WeighingSetting.AutoZero;
                WeighingSetting.EnvironmentMode = _activity.ServiceToleranceProfile.WeighingSetting.EnvironmentMode;
                WeighingSetting.Readability = _activity.ServiceToleranceProfile.WeighingSetting.Readability;
                WeighingSetting.ValueRelease = _activity.ServiceToleranceProfile.WeighingSetting.ValueRelease;
                RaisePropertyChanged(nameof(WeighingSetting));

                if (updateActCalibration)
                {
                    if(ActCalibration == null)
                    {
                        ActCalibration = _activity.CreateNewCalibration();
                    }
                    ActCalibration.WeighingSetting.EnvironmentMode = WeighingSetting.EnvironmentMode;
                    ActCalibration.WeighingSetting.AutoZero = WeighingSetting.AutoZero;
                    ActCalibration.WeighingSetting.Readability = WeighingSetting.Readability;
                    ActCalibration.WeighingSetting.ValueRelease = WeighingSetting.ValueRelease;
                    ActCalibration.WeighingSetting.WeighingMode = WeighingSetting.WeighingMode;
                }
                else
                {
                    ActCalibration = null;
                }

            }
            else
            {
                // Reached only when the profile or its setting is null, so the expression yields a
                // new default WeighingSetting; unlike the branch above, this replaces the
                // instance.
                WeighingSetting = _activity.ServiceToleranceProfile?.WeighingSetting ?? new WeighingSetting();
            }



        }

        /// <summary>
        /// Clearing first runs the setter for null, which hides the delete text and updates the
        /// activity's flags, before the new calibration is selected. GenerateWeighingSettings then
        /// gives it the profile's settings, and NewCalNeeded makes the profile-save step create and
        /// save a new calibration.
        /// </summary>
        private void NewCalibrationSelected()
        {
            ActCalibration = null;
            ActCalibration = _activity.CreateNewCalibration();
            GenerateWeighingSettings();
            NewCalNeeded = true;
            _activity.UpdateCalibrationList();
            _activity.JumpToEnterData = false;
            _activity.SetState(CalibrationState.AwaitingNewCalibrationConfirmation);
        }

        /// <summary>
        /// Both select commands clear the selection, refresh the list and wait for a choice. They
        /// differ only in JumpToEnterData, which is false here and true in the editing variant.
        /// </summary>
        private void SelectCalibration()
        {
            ActCalibration = null;
            _activity.UpdateCalibrationList();
            _activity.JumpToEnterData = false;
            NewCalNeeded = false;
            _activity.SetState(CalibrationState.AwaitingSelectionConfirmation);

        }

        private void SelectCalibrationForEditing()
        {
            ActCalibration = null;
            _activity.UpdateCalibrationList();
            _activity.JumpToEnterData = true;
            NewCalNeeded = false;
            _activity.SetState(CalibrationState.AwaitingSelectionConfirmation);
        }

        /// <summary>
        /// Only re-evaluates the command's availability against the activity.
        /// </summary>
        private void Undo()
        {
            UndoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// With unsaved data the user confirms first through the same dialog request used for
        /// deletion; without unsaved data the reset runs at once. Both paths clear the selection
        /// through GenerateWeighingSettings(false), reset the activity, refresh Calibrations and
        /// clear the selection again after the await.
        /// </summary>
        private async void Reset()
        {
            try
            {
                if (_activity.HasUnsavedData)
                {
                    DeleteConfirmationRequest.Raise(
                        new Confirmation(Confirmation.ConfirmationMode.AcceptDecline)
                        {
                            Title = PRIRONOR.Lars3.Properties.Text.CancelConfirmationTitle,
                            Content = PRIRONOR.Lars3.Properties.Text.CancelConfirmationMessage

                        },
                        async r =>
                        {
                            if (r.Confirmed)
                            {
                                try
                                {
                                    GenerateWeighingSettings(false);
                                    await _activity.Reset();
                                    RaisePropertyChanged(nameof(Calibrations));
                                    ActCalibration = null;
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex);
                                }
                            }


                        });

                }
                else
                {
                    GenerateWeighingSettings(false);
                    await _activity.Reset();
                    RaisePropertyChanged(nameof(Calibrations));
                    ActCalibration = null;
                }


            }

            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }

        /// <summary>
        /// Calls the activity's Repeat and then Proceed, so the connection check applies only to
        /// the second step.
        /// </summary>
        private void Repeat()
        {
            _activity.Repeat();
            Proceed();
        }

        /// <summary>
        /// Leaving the edit of an existing calibration drops the selection before the activity
        /// steps back from the current state.
        /// </summary>
        private void Back()
        {
            if (_activity.State == CalibrationState.AwaitingEditExistingCalibrationConfirmation)
                ActCalibration = null;

            _activity.Back(_activity.State);
        }


        /// <summary>
        /// Opens a document by a fixed key, the same key that HasOpenSop checks.
        /// </summary>
        private void OpenSop()
        {
            _mediaManager.OpenDocument("SopCalibrationOfAnXprXsrBalance");
        }

        /// <summary>
        /// Evaluated on each read and never re-raised, so a view shows availability as of its last
        /// read.
        /// </summary>
        public bool HasOpenSop
        {
            get
            {
                return _mediaManager.IsDocumentAvailable("SopCalibrationOfAnXprXsrBalance");
            }

        }

        #endregion



    }
   
}
