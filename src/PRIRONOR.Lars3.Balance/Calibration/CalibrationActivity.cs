/*
 * Runs a balance calibration workflow as a state machine. A view moves it on through Proceed, Back
 * and SetState, and every step is published through State and change notifications. Initialization
 * needs a connected core, switches the balance into user mode and loads calibrations, tolerance
 * profiles and minimum-weigh data from their managers. It then turns bit masks of allowed filters,
 * environments and value releases into the option lists the view offers, and reads type data from
 * the balance when the managers cannot supply them. A calibration linked to a tolerance profile
 * cannot be deleted, and its linked minimum-weigh groups are gathered into one shared observable
 * collection. A saved calibration is kept so that Finish or Repeat can write a record report of
 * it, and each save, delete or reload command replaces the shared cancellation source before
 * calling its manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Calibration
{
    /// <summary>
    /// Also exposes a pending-issue list through a private provider, so the host can query warnings
    /// and errors next to the workflow.
    /// </summary>
    public class CalibrationActivity : BaseActivity, IPendingIssueProvider
    {
        #region private members

        private readonly IToleranceProfileManager _toleranceProfileManager;
        private readonly ICalibrationManager _calibrationManager;
        /// <summary>
        /// Current workflow step. Assign it through State so the view is notified and assigning the
        /// same value does nothing.
        /// </summary>
        private CalibrationState _state;

        private readonly ITypeDataStore _typeDataStore;
        private readonly IBalanceInfo _balanceInfo;
        private readonly IModularBalanceModelDecomposer _decomposer;
        private readonly ICore _core;
        private readonly IMinWeighSettingsManager _minWeighSettingsManager;
        /// <summary>
        /// Reported together with AreDataModified by HasUnsavedData, and cleared again by Reset and
        /// DeleteCalibration.
        /// </summary>
        public bool HasUnsavedWeighingSettingsData;
        /// <summary>
        /// Set by the CalibrationId, DataChanged, CertificateId and CertificateName setters, but
        /// only while the complete-data step is shown. Reset clears it.
        /// </summary>
        public bool AreDataModified;
        /// <summary>
        /// Finished is the marker for "no step stored". Any other value is the step from which the
        /// service tolerance profile save was started, so the wrong-selection step and Back can
        /// return there.
        /// </summary>
        private CalibrationState _storedState = CalibrationState.Finished;
        /// <summary>
        /// Filled during initialization, either from the minimum-weigh manager or from type data,
        /// and combined into IsAutoZeroEditable.
        /// </summary>
        private bool AutoZeroFunctionSettings = false;
        /// <summary>
        /// Read by Proceed at the selection step. When true, the flow skips the edit step and goes
        /// straight to data entry, or to the minimum-weigh check first.
        /// </summary>
        public bool JumpToEnterData;
        private bool isPreselected = false;
        private ulong calibrationId;
        private bool dataChanged;
        private string _certificateId;
        private string _certificateName;

        private readonly IRecordService _recordService;
        private readonly IModularBalance _balance;
        private ICalibration _savedCalibration;

        /// <summary>
        /// Shared by the commands. Each command disposes this source and creates a new one before
        /// calling its manager.
        /// </summary>
        private CancellationTokenSource _commandCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// These four option lists start with every value of their enum. Initialization clears and
        /// refills them in place from the balance's allowed-value masks.
        /// </summary>
        private IList<WeighingMode> _weighingModeList = Enum.GetValues(typeof(WeighingMode)).Cast<WeighingMode>().ToList();

        private IList<ValueRelease> _valueReleaseList = Enum.GetValues(typeof(ValueRelease)).Cast<ValueRelease>().ToList();

        private IList<EnvironmentMode> _environmentModeList = Enum.GetValues(typeof(EnvironmentMode)).Cast<EnvironmentMode>().ToList();

        private IList<Readability> _readabilitiesList = Enum.GetValues(typeof(Readability)).Cast<Readability>().ToList();

        /// <summary>
        /// Backing list for LinkedMinWeighGroups. GetLinkedMinWeigh fills it; it is cleared on a
        /// new calibration, on the new-calibration step, and whenever IsToleranceProfileLinked
        /// finds no link.
        /// </summary>
        private readonly ObservableCollection<IMinWeighGroup> _linkedMinWeighGroups = new ObservableCollection<IMinWeighGroup>();

        private Logger _logger = new Logger();

        public override string Name => Text.ManageCalibrationTitle;

        public IServiceToleranceProfile ServiceToleranceProfile { get; private set; }

        public ReadOnlyObservableCollection<IMinWeighSettings> MinWeighSettingsCollection { get; private set; }

        public ReadOnlyObservableCollection<IMinWeighGroup> MinWeighGroups { get; private set; }

        public ReadOnlyObservableCollection<IMinWeighGroup> LinkedMinWeighGroups { get; }

        public ReadOnlyObservableCollection<IToleranceProfile> ToleranceProfiles { get; private set; }

        public ReadOnlyObservableCollection<ICalibration> ActivityCalibrations { get; private set; }

        /// <summary>
        /// Raises a change on every assignment, even an unchanged one. Initialization sets it to
        /// true when existing calibrations are found.
        /// </summary>
        public bool IsPreselected
        {
            get => isPreselected;
            set
            {
                isPreselected = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// As with the three list properties below, assigning the same instance raises no
        /// notification. Code that refills a list in place must therefore raise PropertyChanged
        /// itself.
        /// </summary>
        public IList<ValueRelease> ValueReleaseList
        {
            get => _valueReleaseList;
            protected set
            {
                if (Equals(value, _valueReleaseList)) return;

                _valueReleaseList = value;
                RaisePropertyChanged();
            }
        }
        public IList<EnvironmentMode> EnvironmentModeList
        {
            get => _environmentModeList;
            protected set
            {
                if (Equals(value, _environmentModeList)) return;

                _environmentModeList = value;
                RaisePropertyChanged();
            }
        }

        public IList<WeighingMode> WeighingModesList
        {
            get => _weighingModeList;
            protected set
            {
                if (Equals(value, _weighingModeList)) return;

                _weighingModeList = value;
                RaisePropertyChanged();
            }
        }

        public IList<Readability> ReadabilitiesList
        {
            get => _readabilitiesList;
            protected set
            {
                if (Equals(value, _readabilitiesList)) return;

                _readabilitiesList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only a real change of step raises PropertyChanged, so SetState with the current step
        /// does nothing visible.
        /// </summary>
        public CalibrationState State
        {
            get => _state;
            protected set
            {
                if (value == _state) return;

                _state = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// There is no equality check, so any assignment during the complete-data step marks the
        /// data modified, even with the same Id. The CertificateId duplicate check uses this Id to
        /// skip the calibration being edited.
        /// </summary>
        public ulong CalibrationId
        {
            get => calibrationId;
            set
            {
                calibrationId = value;
                if (State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation)
                    AreDataModified = true;
            }
        }
        /// <summary>
        /// Lets the view flag an edit. Like CalibrationId, it marks data modified only while the
        /// complete-data step is shown.
        /// </summary>
        public bool DataChanged
        {
            get => dataChanged;
            set
            {
                dataChanged = value;
                if (State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation)
                    AreDataModified = true;
            }
        }

        /// <summary>
        /// The value is stored and announced first; then it must be non-empty, at most 32
        /// characters, and only letters, digits, spaces, underscores or hyphens in any case. For
        /// example, "CAL-01" passes and "CAL/01" throws. The empty alternative in the pattern is
        /// never reached, because empty values are rejected one check earlier.
        /// </summary>
        public string CertificateId
        {
            get => _certificateId;
            set
            {
                if (value != _certificateId)
                {
                    _certificateId = value;
                    if (State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation)
                        AreDataModified = true;
                    RaisePropertyChanged();
                }

                if (string.IsNullOrEmpty(value)) throw new ArgumentException(Text.ArgumentExceptionNotEmptyOrSpace);
                if (value.Length > 32) throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 32));
                if (!new Regex(@"^$|^[A-Z0-9 _-]+$", RegexOptions.IgnoreCase).IsMatch(CertificateId)) throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
                if (ActivityCalibrations != null)
                {
                    foreach (var calibration in ActivityCalibrations)
                    {
                        // Duplicates are checked only during the complete-data step, against every
                        // other calibration by Id. The string comparison is ordinal, so "abc" and
                        // "ABC" count as different certificate ids.
                        if (calibration.CertificateId == CertificateId && calibration.Id != CalibrationId && State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation) throw new ArgumentException(Text.CertificateIdAlreadyExists);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same store-then-validate order and character rules as CertificateId, but
        /// allows names that other calibrations already use.
        /// </summary>
        public string CertificateName
        {
            get => _certificateName;
            set
            {
                if (value != _certificateName)
                {
                    _certificateName = value;
                    if (State == CalibrationState.AwaitingCompleteCalibrationDataConfirmation)
                        AreDataModified = true;
                    RaisePropertyChanged();
                }

                if (string.IsNullOrEmpty(value)) throw new ArgumentException(Text.ArgumentExceptionNotEmptyOrSpace);
                if (value.Length > 32) throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 32));
                if (!new Regex(@"^$|^[A-Z0-9 _-]+$", RegexOptions.IgnoreCase).IsMatch(CertificateName)) throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
            }
        }

        /// <summary>
        /// Set during initialization. It stays false on approved models, and also when the balance
        /// reports auto zero as not changeable.
        /// </summary>
        public bool IsAutoZeroEditable { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// All nine dependencies are required. Only the linked-groups wrapper is built here; every
        /// data load waits for OnInitializeAsync.
        /// </summary>
        public CalibrationActivity(IModularBalance balance, IRecordService recordService, IToleranceProfileManager toleranceProfileManager, ICalibrationManager calibrationManager,
                                IMinWeighSettingsManager minWeighSettingsManager, ITypeDataStore typeDataStore, IBalanceInfo balanceInfo, IModularBalanceModelDecomposer decomposer, ICore core)
        {
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (toleranceProfileManager == null) throw new ArgumentNullException(nameof(toleranceProfileManager));
            if (calibrationManager == null) throw new ArgumentNullException(nameof(calibrationManager));
            if (minWeighSettingsManager == null) throw new ArgumentNullException(nameof(minWeighSettingsManager));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (typeDataStore == null) throw new ArgumentNullException(nameof(typeDataStore));
            if (balanceInfo == null) throw new ArgumentNullException(nameof(balanceInfo));
            if (decomposer == null) throw new ArgumentNullException(nameof(decomposer));
            if (core == null) throw new ArgumentNullException(nameof(core));

            _recordService = recordService;
            _toleranceProfileManager = toleranceProfileManager;
            _calibrationManager = calibrationManager;
            _minWeighSettingsManager = minWeighSettingsManager;

            _balance = balance;
            _typeDataStore = typeDataStore;
            _balanceInfo = balanceInfo;
            _decomposer = decomposer;
            _core = core;

            // The read-only wrapper is created once over the private list, so later Clear and Add
            // calls reach bound views without reassigning the property.
            LinkedMinWeighGroups = new ReadOnlyObservableCollection<IMinWeighGroup>(_linkedMinWeighGroups);
        }

        #endregion

        #region activity life cycle

        /// <summary>
        /// Re-announces State so a view attaching on activation picks up the step left by
        /// initialization or by OnDeactivate. Awaiting a completed task keeps this method
        /// synchronous.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            RaisePropertyChanged(nameof(State));

            await Task.FromResult(0);
        }
        /// <summary>
        /// Loading order matters: calibrations, tolerance profiles and minimum-weigh groups must
        /// all be loaded before deletability is computed, because IsToleranceProfileLinked reads
        /// all three. The method ends on the selection step when calibrations exist, on the
        /// new-filter-set step when none do, or on the no-data step when no allowed-value data can
        /// be found.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Without a connection it fails at once, before any balance call.
            if (_core.CoreState != CoreState.Connected) throw new ConnectionRequiredException();

            BalanceMode balanceMode;

            try
            {
                // A failure reading the mode is logged and rethrown unchanged; it is not turned
                // into a workflow step.
                balanceMode = await _balance.GetBalanceModeAsync(cancellationToken);
            }
            catch (Exception e)
            {
                _logger.Debug(e);
                throw;
            }

            try
            {
                // The balance is switched only when it is in another mode, and the SwitchingMode
                // step is shown while the switch runs.
                if (balanceMode != BalanceMode.User)
                {
                    State = CalibrationState.SwitchingMode;

                    await _balance.SetBalanceModeAsync(BalanceMode.User, cancellationToken, true);
                }

                await _calibrationManager.LoadCalibrations(cancellationToken);

                ActivityCalibrations = _calibrationManager.Calibrations;
                RaisePropertyChanged(nameof(ActivityCalibrations));

                //tolerance profile
                await _toleranceProfileManager.LoadToleranceProfiles(cancellationToken);

                ServiceToleranceProfile = _toleranceProfileManager.ServiceToleranceProfile;
                RaisePropertyChanged(nameof(ServiceToleranceProfile));

                ToleranceProfiles = _toleranceProfileManager.ToleranceProfiles;
                RaisePropertyChanged(nameof(ToleranceProfiles));

                //minweigh
                await _minWeighSettingsManager.LoadMinWeighSettingsCollectionAsync(_commandCancellationTokenSource.Token);

                // The minimum-weigh load above uses the shared command token, not the
                // initialization token.
                MinWeighSettingsCollection = _minWeighSettingsManager.MinWeighSettingsCollection;
                RaisePropertyChanged(nameof(MinWeighSettingsCollection));

                MinWeighGroups = _minWeighSettingsManager.MinWeighGroups;
                RaisePropertyChanged(nameof(MinWeighGroups));

                // Each IsToleranceProfileLinked call also rewrites the linked-group list, so after
                // this loop the list reflects the last calibration checked.
                if (ActivityCalibrations != null && ActivityCalibrations.Count > 0)
                {
                    foreach (var calibration in ActivityCalibrations)
                    {
                        calibration.IsAllowedToDelete = !IsToleranceProfileLinked(calibration);
                    }
                }

                int filter;
                int environments;
                int valueReleases;

                try
                {
                    // The three masks, the readabilities and the auto-zero flag come from the
                    // managers first. A connector failure becomes ConnectionRequiredException; any
                    // other failure switches to type data.
                    filter = await _minWeighSettingsManager.GetAllowedFiltersAsync(cancellationToken);

                    environments = await _minWeighSettingsManager.GetAllowedEnvironmentsAsync(cancellationToken);

                    valueReleases = await _minWeighSettingsManager.GetAllowedValueReleasesAsync(cancellationToken);

                    ReadabilitiesList = await _balance.GetReadabilities(cancellationToken);

                    AutoZeroFunctionSettings = await _minWeighSettingsManager.GetIsAutoZeroChangeable(cancellationToken);
                }
                catch (ConnectorException)
                {
                    throw new ConnectionRequiredException();
                }
                catch (Exception)
                {
                    try
                    {
                        // Reads the same values from the balance's type data, from the KD element
                        // for the masks and readabilities and from the ST element for auto zero.
                        var dataSet = new DataForLftBalances(_typeDataStore, _balanceInfo, _decomposer, _balance);
                        var typeDataElementKd = await dataSet.GetDataForLftBalances(TypeDataElementType.KD, cancellationToken);
                        filter = dataSet.GetIntDataFromXpEntry(typeDataElementKd, "XP0348", 2); // weighing modes
                        environments = dataSet.GetIntDataFromXpEntry(typeDataElementKd, "XP0371", 2); // enviroments
                        valueReleases = dataSet.GetIntDataFromXpEntry(typeDataElementKd, "XP0372", 2); // value release
                        ReadabilitiesList = Readabilities.GetReadabilities(dataSet.GetIntDataFromXpEntry(typeDataElementKd, "XP0959", 2));

                        var typeDataElementSt = await dataSet.GetDataForLftBalances(TypeDataElementType.ST, cancellationToken);
                        var autoZeroConfig = dataSet.GetIntDataFromXpEntry(typeDataElementSt, "XP0330", 3);
                        // A configuration of 2 or higher counts as changeable, so 0 or 1 gives
                        // false and 3 gives true.
                        AutoZeroFunctionSettings = autoZeroConfig >= 2;

                    }
                    catch (Exception)
                    {
                        // When the type data cannot be read either, the no-data step is shown and
                        // initialization stops before the option lists are rebuilt.
                        State = CalibrationState.AwaitingNoDataFoundConfirmation;
                        return;
                    }
                }

                IsAutoZeroEditable = !_balanceInfo.IsApprovedModel && AutoZeroFunctionSettings;

                // GetWeighingModeList refills and returns the same instance. The setter therefore
                // sees no change, so the notification is raised explicitly; the two lists below
                // work the same way.
                WeighingModesList = GetWeighingModeList(filter);
                RaisePropertyChanged(nameof(WeighingModesList));

                ValueReleaseList = GetValueReleaseList(valueReleases);
                RaisePropertyChanged(nameof(ValueReleaseList));

                EnvironmentModeList = GetEnvironmentModeList(environments);
                RaisePropertyChanged(nameof(EnvironmentModeList));

                // ReadabilitiesList was assigned earlier through its setter, and this raise
                // announces it again alongside the other lists.
                RaisePropertyChanged(nameof(ReadabilitiesList));

            }
            catch (ConnectorException)
            {
                // A lost connection anywhere in the loading block surfaces as
                // ConnectionRequiredException.
                throw new ConnectionRequiredException();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Any other failure is logged and shown as the no-data step. A cancellation,
                // caught just above, is swallowed and falls through to the step choice below.
                _logger.Debug(e);
                State = CalibrationState.AwaitingNoDataFoundConfirmation;
                return;
            }

            // When calibrations exist, one is preselected and the selection step is shown.
            // Otherwise the flow starts with defining a new filter set.
            if (ActivityCalibrations != null && ActivityCalibrations.Count > 0)
            {
                IsPreselected = true;
                State = CalibrationState.AwaitingSelectionConfirmation;
                return;
            }

            State = CalibrationState.AwaitingNewFilterSetConfirmation;
        }

        /// <summary>
        /// Only the given calibration can become deletable, and only when no tolerance profile
        /// links to it. For example, with Ids 1, 2 and 3 and an unlinked calibration 2 as the
        /// actual one, only calibration 2 gets true. A null calibration or an empty list changes no
        /// flags, but the notification is still raised.
        /// </summary>
        public void UpdateEnableDisableProperties(ICalibration actualCalibration)
        {
            if (ActivityCalibrations != null && ActivityCalibrations.Count > 0 && actualCalibration != null)
            {
                foreach (var calibration in ActivityCalibrations)
                {
                    calibration.IsAllowedToDelete = calibration.Id == actualCalibration.Id && !IsToleranceProfileLinked(calibration);
                }
            }

            RaisePropertyChanged(nameof(ActivityCalibrations));
        }


        /// <summary>
        /// Reloads every tolerance profile through the manager, but republishes only the service
        /// profile; ToleranceProfiles is not announced again.
        /// </summary>
        public async Task ReloadServiceToleranceProfile()
        {
            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();
            await _toleranceProfileManager.LoadToleranceProfiles(_commandCancellationTokenSource.Token);

            ServiceToleranceProfile = _toleranceProfileManager.ServiceToleranceProfile;
            RaisePropertyChanged(nameof(ServiceToleranceProfile));
        }
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
        }
        /// <summary>
        /// Leaving the activity resets the flow to AwaitingStart, and Proceed moves on from there
        /// to the selection step.
        /// </summary>
        protected override void OnDeactivate()
        {
            State = CalibrationState.AwaitingStart;
        }
        #endregion

        #region public method
        public override bool HasUnsavedData => HasUnsavedWeighingSettingsData || AreDataModified;

        /// <summary>
        /// False only while State holds the enum's default value.
        /// </summary>
        public bool CanUndo()
        {
            return State != default(CalibrationState);
        }

        /// <summary>
        /// The next step is chosen from the step passed in, not from the current State. Steps
        /// without a case leave the state unchanged.
        /// </summary>
        public void Proceed(CalibrationState calibrationState)
        {
            switch (calibrationState)
            {
                case CalibrationState.AwaitingStart:
                    State = CalibrationState.AwaitingSelectionConfirmation;
                    break;

                case CalibrationState.AwaitingNewCalibrationConfirmation:
                    // Starting a new calibration drops the links left by the previously checked
                    // calibration.
                    _linkedMinWeighGroups.Clear();
                    State = CalibrationState.AwaitingNewFilterSetConfirmation;
                    break;

                case CalibrationState.AwaitingSelectionConfirmation:
                    if (JumpToEnterData)
                    {
                        // Calibrations with linked minimum-weigh groups must pass the
                        // minimum-weigh validation step before data entry.
                        if (LinkedMinWeighGroups?.Count > 0)
                        {
                            State = CalibrationState.AwaitingMinWeighValidationConfirmation;
                        }
                        else
                        {
                            State = CalibrationState.AwaitingCompleteCalibrationDataConfirmation;
                        }

                        return;
                    }

                    State = CalibrationState.AwaitingEditExistingCalibrationConfirmation;
                    break;

                case CalibrationState.AwaitingNewFilterSetConfirmation:
                    // Records the current State, not the argument, so a failed profile save or a
                    // Back from the performed step returns here.
                    _storedState = State;
                    State = CalibrationState.AwaitingSaveServiceToleranceProfile;
                    break;

                case CalibrationState.AwaitingEditExistingCalibrationConfirmation:
                    _storedState = State;
                    State = CalibrationState.AwaitingSaveServiceToleranceProfile;
                    break;

                case CalibrationState.AwaitingCalibrationPerformedConfirmation:
                    Finish();
                    break;

                case CalibrationState.AwaitingMinWeighValidationConfirmation:
                    State = CalibrationState.AwaitingCompleteCalibrationDataConfirmation;
                    break;

                case CalibrationState.AwaitingCompleteCalibrationDataConfirmation:
                    State = CalibrationState.AwaitingLoadingCalibrationDataConfirmation;
                    break;

                case CalibrationState.AwaitingControlCalibrationDataConfirmation:
                    State = CalibrationState.AwaitingLoadingCalibrationDataConfirmation;
                    break;

                case CalibrationState.AwaitingLoadingCalibrationDataConfirmation:
                    State = CalibrationState.ReadyToFinish;
                    break;

                case CalibrationState.ReadyToFinish:
                    Finish();
                    break;

                case CalibrationState.WaitForFinish:
                    Finish();
                    break;

                case CalibrationState.AwaitingWrongSelectionConfirmation:
                    // After a failed service tolerance profile save, returns to the step that
                    // started it.
                    State = _storedState;
                    break;

                case CalibrationState.AwaitingNoDataFoundConfirmation:
                    Finish();
                    break;
            }
        }

        /// <summary>
        /// Steps without a case are ignored. The cases that return to selection refresh the
        /// calibration list first, so deletability flags are current.
        /// </summary>
        public void Back(CalibrationState calibrationState)
        {
            switch (calibrationState)
            {
                case CalibrationState.AwaitingNewFilterSetConfirmation:
                    State = CalibrationState.AwaitingNewCalibrationConfirmation;
                    break;

                case CalibrationState.AwaitingEditExistingCalibrationConfirmation:
                    UpdateCalibrationList();
                    State = CalibrationState.AwaitingSelectionConfirmation;
                    break;

                case CalibrationState.AwaitingCalibrationPerformedConfirmation:
                    // The stored step is used once and then reset to the Finished marker. Without
                    // a stored step, the flow goes to selection if calibrations exist, otherwise
                    // to the new-filter-set step.
                    if (_storedState != CalibrationState.Finished)
                    {
                        State = _storedState;
                        _storedState = CalibrationState.Finished;
                    }
                    else if (ActivityCalibrations != null && ActivityCalibrations.Count > 0)
                    {
                        State = CalibrationState.AwaitingSelectionConfirmation;
                    }
                    else
                    {
                        State = CalibrationState.AwaitingNewFilterSetConfirmation;
                    }

                    break;

                case CalibrationState.AwaitingFilterSettingsConfirmation:
                    UpdateCalibrationList();
                    State = CalibrationState.AwaitingSelectionConfirmation;
                    break;
            }
        }

        /// <summary>
        /// Sets any step directly and bypasses the transition rules of Proceed and Back.
        /// </summary>
        public void SetState(CalibrationState calibrationState)
        {
            State = calibrationState;
        }

        /// <summary>
        /// Discards unsaved flags, reloads minimum-weigh data and calibrations, and recomputes
        /// deletability through UpdateCalibrationList before choosing the step. The calibration
        /// load uses the token of the CancellationTokenSource property, not the command source.
        /// </summary>
        public async Task Reset()
        {
            HasUnsavedWeighingSettingsData = false;
            AreDataModified = false;
            await _minWeighSettingsManager.LoadMinWeighSettingsCollectionAsync(_commandCancellationTokenSource.Token);

            MinWeighSettingsCollection = _minWeighSettingsManager.MinWeighSettingsCollection;
            RaisePropertyChanged(nameof(MinWeighSettingsCollection));

            MinWeighGroups = _minWeighSettingsManager.MinWeighGroups;
            RaisePropertyChanged(nameof(MinWeighGroups));

            await _calibrationManager.LoadCalibrations(CancellationTokenSource.Token);
            UpdateCalibrationList();

            if (ActivityCalibrations != null && ActivityCalibrations.Count > 0)
            {
                State = CalibrationState.AwaitingSelectionConfirmation;
            }
            else
            {
                State = CalibrationState.AwaitingNewFilterSetConfirmation;
            }
        }

        /// <summary>
        /// Goes back to the start step and writes another report for the last saved calibration, if
        /// there is one. Unlike Finish, it does not raise completion.
        /// </summary>
        public void Repeat()
        {
            State = CalibrationState.AwaitingStart;

            CreateReport();
        }

        /// <summary>
        /// True when any tolerance profile points to this calibration's Id and that Id is non-zero;
        /// the linked groups are collected as a side effect. Otherwise the linked-group list is
        /// cleared. For example, a calibration with Id 0 never counts as linked, even when a
        /// profile has CalibrationId 0.
        /// </summary>
        public bool IsToleranceProfileLinked(ICalibration actCalibration)
        {
            foreach (var profile in ToleranceProfiles)
            {
                if (profile?.CalibrationId == actCalibration?.Id)
                {
                    if (actCalibration?.Id != 0)
                    {
                        GetLinkedMinWeigh(actCalibration?.Id);
                        return true;
                    }
                }
            }

            _linkedMinWeighGroups.Clear();
            return false;
        }
        /// <summary>
        /// The order is step first, then the report, then completion, so the report is written
        /// before the host learns the activity is done.
        /// </summary>
        public void Finish()
        {
            State = CalibrationState.Finished;
            CreateReport();
            RaiseCompleted();
        }

        #endregion

        /// <summary>
        /// Nothing is recorded until a calibration has been saved. Dates use the current culture's
        /// short date pattern, and enum settings go in as translation keys inside
        /// TranslatableParameter entries.
        /// </summary>
        private void CreateReport()
        {
            if (_savedCalibration == null) return;

            // The record is opened under this type's full name, and the part must be appended
            // before FinishRecord closes it.
            _recordService.StartRecord(GetType().FullName);

            var formattedResult = new FormattedResult();

            formattedResult.AppendTitle(new Title(){Key = "Balance:CalibrationInfo"});

            formattedResult.AppendParameter(new Parameter(){Key = "Balance:CalibrationId", Value = this._savedCalibration.Id.ToString(CultureInfo.CurrentCulture)});
            formattedResult.AppendParameter(new Parameter(){Key = "Balance:CertificateId", Value = this._savedCalibration.CertificateId});
            // The certificate name is taken from the calibration's Description.
            formattedResult.AppendParameter(new Parameter(){Key = "Balance:CertificateName", Value = this._savedCalibration.Description});
            formattedResult.AppendParameter(new Parameter(){Key = "Balance:CalibrationDate", Value = this._savedCalibration.CalibrationDate.ToString("d", CultureInfo.CurrentCulture)});
            formattedResult.AppendParameter(new Parameter(){Key = "Balance:NextCalibrationDate", Value = this._savedCalibration.NextCalibrationDueDate.ToString("d", CultureInfo.CurrentCulture)});
            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:Validity", Value = this._savedCalibration.Validity.GetKey()});


            formattedResult.AppendTitle(new Title(){Key = "Balance:WeighingSettings"});

            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:Environment", Value = this._savedCalibration.WeighingSetting.EnvironmentMode.GetKey()});
            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:WeighingMode", Value = this._savedCalibration.WeighingSetting.WeighingMode.GetKey()});
            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:ValueRelease", Value = this._savedCalibration.WeighingSetting.ValueRelease.GetKey()});
            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:ZeroDriftCompensation", Value = this._savedCalibration.WeighingSetting.AutoZero.GetKey()});
            formattedResult.AppendParameter(new TranslatableParameter(){Key = "Balance:Readability", Value = this._savedCalibration.WeighingSetting.Readability.GetKey()});

            _recordService.AppendPart(formattedResult);

            _recordService.FinishRecord();
        }

        /// <summary>
        /// The token source is replaced even when the calibration is null. After the delete, the
        /// list is reloaded and the flow goes to selection, or to the new-filter-set step when no
        /// calibrations remain.
        /// </summary>
        public async Task DeleteCalibration(ICalibration calibration)
        {
            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();

            if (calibration == null) return;

            await _calibrationManager.DeleteCalibrationAsync(calibration, _commandCancellationTokenSource.Token);
            await _calibrationManager.LoadCalibrations(_commandCancellationTokenSource.Token);

            ActivityCalibrations = _calibrationManager.Calibrations;
            RaisePropertyChanged(nameof(ActivityCalibrations));

            HasUnsavedWeighingSettingsData = false;
            if (ActivityCalibrations.Count == 0) State = CalibrationState.AwaitingNewFilterSetConfirmation;
            else State = CalibrationState.AwaitingSelectionConfirmation;
        }

        /// <summary>
        /// A failed save moves to the wrong-selection step and rethrows, so the caller still sees
        /// the error. Success moves to the performed-confirmation step.
        /// </summary>
        public async Task SaveServiceToleranceProfileAsync(WeighingSetting weighingSetting)
        {
            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();
            try
            {
                await _toleranceProfileManager.SaveServiceToleranceProfileAsync(ServiceToleranceProfile, weighingSetting, _commandCancellationTokenSource.Token);
            }
            catch (Exception)
            {
                State = CalibrationState.AwaitingWrongSelectionConfirmation;
                throw;
            }
            State = CalibrationState.AwaitingCalibrationPerformedConfirmation;
        }

        /// <summary>
        /// The calibration is kept before saving, so a later Finish or Repeat reports it even if
        /// this save throws. Success moves to WaitForFinish, from which Proceed calls Finish.
        /// </summary>
        public async Task SaveCalibrationAsync(ICalibration calibration)
        {

            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();
            _savedCalibration = calibration;

            await _calibrationManager.SaveCalibrationAsync(calibration, _commandCancellationTokenSource.Token);
            State = CalibrationState.WaitForFinish;
        }

        /// <summary>
        /// Lands on the performed-confirmation step, from which Proceed calls Finish. Back from
        /// that step can still return to a stored step.
        /// </summary>
        public async Task SaveCalibrationAsync2(ICalibration calibration)
        {
            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();

            // The calibration is kept for the report and the state changes only after the save
            // has completed.
            await _calibrationManager.SaveCalibrationAsync(calibration, _commandCancellationTokenSource.Token);
            _savedCalibration = calibration;
            State = CalibrationState.AwaitingCalibrationPerformedConfirmation;
        }

        /// <summary>
        /// Refills the existing list in place and returns the same instance, one mode per set bit
        /// in the low byte.
        /// </summary>
        public IList<WeighingMode> GetWeighingModeList(int filters)
        {
            WeighingModesList.Clear();
            // Casting to byte keeps only the lowest 8 bits, and BitArray index 0 is the least
            // significant bit. For example, 19 (binary 10011) sets bits 0, 1 and 4, which gives
            // NormalWeighing, Dosing and DynamicWeighing. Bits 5 to 7 add nothing, and 256 gives
            // an empty list.
            var bitArray = new BitArray(new byte[]{(byte) filters});
            var bits = bitArray.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == 1)
                {
                    switch (i)
                    {
                        case 0:
                            WeighingModesList.Add(WeighingMode.NormalWeighing);
                            break;
                        case 1:
                            WeighingModesList.Add(WeighingMode.Dosing);
                            break;
                        case 2:
                            WeighingModesList.Add(WeighingMode.FixedFilter);
                            break;
                        case 3:
                            WeighingModesList.Add(WeighingMode.CheckWeighing);
                            break;
                        case 4:
                            WeighingModesList.Add(WeighingMode.DynamicWeighing);
                            break;
                    }
                }
            }

            return WeighingModesList;
        }

        /// <summary>
        /// Same decoding as the weighing modes, over bits 0 to 4. For example, 12 (binary 1100)
        /// gives ReliablyAndFast and Reliably.
        /// </summary>
        public IList<ValueRelease> GetValueReleaseList(int actValueReleases)
        {
            ValueReleaseList.Clear();
            var bitArray = new BitArray(new byte[]{(byte) actValueReleases});
            var bits = bitArray.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == 1)
                {
                    switch (i)
                    {
                        case 0:
                            ValueReleaseList.Add(ValueRelease.VeryFast);
                            break;
                        case 1:
                            ValueReleaseList.Add(ValueRelease.Fast);
                            break;
                        case 2:
                            ValueReleaseList.Add(ValueRelease.ReliablyAndFast);
                            break;
                        case 3:
                            ValueReleaseList.Add(ValueRelease.Reliably);
                            break;
                        case 4:
                            ValueReleaseList.Add(ValueRelease.VeryReliably);
                            break;
                    }
                }
            }

            return ValueReleaseList;
        }

        /// <summary>
        /// Same decoding over bits 0 to 5. For example, 36 (binary 100100) sets bits 2 and 5, which
        /// gives Standard and Automatic.
        /// </summary>
        public IList<EnvironmentMode> GetEnvironmentModeList(int actEnvironments)
        {
            EnvironmentModeList.Clear();
            var bitArray = new BitArray(new byte[]{(byte) actEnvironments});
            var bits = bitArray.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == 1)
                {
                    switch (i)
                    {
                        case 0:
                            EnvironmentModeList.Add(EnvironmentMode.VeryStable);
                            break;
                        case 1:
                            EnvironmentModeList.Add(EnvironmentMode.Stable);
                            break;
                        case 2:
                            EnvironmentModeList.Add(EnvironmentMode.Standard);
                            break;
                        case 3:
                            EnvironmentModeList.Add(EnvironmentMode.Unstable);
                            break;
                        case 4:
                            EnvironmentModeList.Add(EnvironmentMode.VeryUnstable);
                            break;
                        case 5:
                            EnvironmentModeList.Add(EnvironmentMode.Automatic);
                            break;
                    }
                }
            }

            return EnvironmentModeList;
        }

        /// <summary>
        /// For Id 0 it returns without clearing, so the list keeps its previous contents. Otherwise
        /// it rebuilds the list with every group whose first settings entry points to a profile
        /// linked to this calibration; empty groups are skipped.
        /// </summary>
        public void GetLinkedMinWeigh(ulong? actCalibrationId)
        {
            if (actCalibrationId == 0)
            {
                return;
            }

            _linkedMinWeighGroups.Clear();
            foreach (var profile in ToleranceProfiles)
            {
                if (profile.CalibrationId == actCalibrationId)
                {
                    foreach (var group in MinWeighGroups)
                    {
                        if (group.MinWeighSettingsList.Count > 0)
                        {
                            if (group.MinWeighSettingsList[0].ToleranceProfileId == profile.Id)
                            {
                                _linkedMinWeighGroups.Add(group);
                            }
                        }
                    }
                }
            }
            RaisePropertyChanged(nameof(LinkedMinWeighGroups));
        }

        /// <summary>
        /// Clears the links left by any previously checked calibration before the manager creates
        /// the new one.
        /// </summary>
        public ICalibration CreateNewCalibration()
        {
            _linkedMinWeighGroups.Clear();
            return _calibrationManager.CreateNewCalibration();
        }

        /// <summary>
        /// Publishing null first makes bindings refresh even when the manager returns the same
        /// collection instance. Deletability is then recomputed for every calibration.
        /// </summary>
        public void UpdateCalibrationList()
        {
            ActivityCalibrations = null;
            RaisePropertyChanged(nameof(ActivityCalibrations));


            ActivityCalibrations = _calibrationManager.Calibrations;
            if (ActivityCalibrations != null && ActivityCalibrations.Count > 0)
            {
                foreach (var calibration in ActivityCalibrations)
                {
                    calibration.IsAllowedToDelete = !IsToleranceProfileLinked(calibration);
                }
            }

            RaisePropertyChanged(nameof(ActivityCalibrations));
        }

        #region Issues handling

        /// <summary>
        /// Created with the activity. Issues, HasWarnings and HasErrors all forward to this single
        /// provider.
        /// </summary>
        private readonly PendingIssueProvider _pendingIssueProvider = new PendingIssueProvider();

        public ReadOnlyObservableCollection<PRIRONOR.Lars3.Activity.Issue> Issues => _pendingIssueProvider.Issues;

        public bool HasWarnings => _pendingIssueProvider.HasWarnings;

        public bool HasErrors => _pendingIssueProvider.HasErrors;

        #endregion
    }
}
