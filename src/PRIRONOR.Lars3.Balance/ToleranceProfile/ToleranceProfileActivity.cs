/*
 * Runs a step-by-step workflow that creates, edits and deletes tolerance profiles on a connected
 * balance, with an optional link to a calibration and up to three min-weigh ranges. Activation
 * checks the core connection and switches the balance to User mode. LoadDataFromBalance then pulls
 * calibrations, profiles, min-weigh groups and the device's allowed modes, and falls back to type
 * data when the direct queries fail. The UI moves State through Proceed, Back and Reset, while
 * validating property setters reject bad input with ArgumentException and set AreDataModified.
 * SaveToleranceProfileAsync writes the profile and its min-weigh rows and keeps a snapshot, which
 * Finish or Repeat turn into a record through CreateReport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Properties;
using System.Globalization;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// Activity that holds all state for one tolerance-profile session and exposes pending issues
    /// by delegating to an internal PendingIssueProvider.
    /// </summary>
    public class ToleranceProfileActivity : BaseActivity, IPendingIssueProvider
    {
        private readonly IToleranceProfileManager _toleranceProfileManager;
        private readonly ICalibrationManager _calibrationManager;
        private IServiceToleranceProfile _serviceToleranceProfile;
        private ToleranceProfileState _state;

        /// <summary>
        /// Units offered for selection, filled either from the weight provider or from type data
        /// during LoadDataFromBalance.
        /// </summary>
        private IEnumerable<Unit> _allowedUnits;

        /// <summary>
        /// These three lists start with every enum value. LoadDataFromBalance later clears and
        /// refills these same List instances in place from the device's bit masks, so they must
        /// remain lists that allow Clear and Add.
        /// </summary>
        private IList<WeighingMode> _weighingModeList = Enum.GetValues(typeof(WeighingMode)).Cast<WeighingMode>().ToList();
        private IList<ValueRelease> _valueReleaseList = Enum.GetValues(typeof(ValueRelease)).Cast<ValueRelease>().ToList();
        private IList<EnvironmentMode> _environmentModeList = Enum.GetValues(typeof(EnvironmentMode)).Cast<EnvironmentMode>().ToList();
        /// <summary>
        /// Filled in place rather than replaced, so its own collection-changed events reach
        /// bindings.
        /// </summary>
        private ObservableCollection<Readability> _readabilitiesList = new ObservableCollection<Readability>();
        /// <summary>
        /// This field and the four _saved fields below are a snapshot taken at the start of
        /// SaveToleranceProfileAsync and read only by CreateReport. While
        /// _savedToleranceProfilesExtended is null, no record is written.
        /// </summary>
        private IToleranceProfileExtended _savedToleranceProfilesExtended;

        private IList<Unit> _savedUnits;
        private int _savedMwCount;
        private List<GuiMinWeighData> _savedMwSettings;
        private ICalibration _savedCalibration;
        /// <summary>
        /// Backing store behind the read-only LinkedMinWeighGroups view; GetLinkedMinWeigh refills
        /// it.
        /// </summary>
        private readonly ObservableCollection<IMinWeighGroup> _linkedMinWeighGroups = new ObservableCollection<IMinWeighGroup>();
        private readonly IMinWeighSettingsManager _minWeighSettingsManager;
        private Logger _logger = new Logger();
        /// <summary>
        /// Combined with AreDataModified in HasUnsavedData; Reset clears it.
        /// </summary>
        public bool HasUnsavedWeighingSettingsData = false;
        /// <summary>
        /// Whether auto-zero can be changed. It comes from the device query, or on the fallback
        /// path from a type-data value.
        /// </summary>
        public bool AutoZeroFunctionSettings = false;
        /// <summary>
        /// Supplies the upper bound for the smallest net weight and upper range setters, which
        /// behave differently while it is null.
        /// </summary>
        private ITotalRangeDefinition _totalRangeDefinition;
        private int _selectedUnitsCount;
        /// <summary>
        /// Backing field for ActIsDefault.
        /// </summary>
        private bool _actIsDefault = false;
        /// <summary>
        /// The record service.
        /// </summary>
        private readonly IRecordService _recordService;
        /// <summary>
        /// GetCancellationToken replaces this source on every call; LoadDataFromBalance reads its
        /// current token for the min-weigh load.
        /// </summary>
        private CancellationTokenSource _commandCancellationTokenSource = new CancellationTokenSource();
        private readonly IModularBalance _balance;
        private readonly IWeightProvider _weightProvider;
        private readonly ITypeDataStore _typeDataStore;
        private readonly IBalanceInfo _balanceInfo;
        private readonly IModularBalanceModelDecomposer _decomposer;
        private readonly ICore _core;
        public string SettingsChangedComment { get; set; } = "";
        public override string Name => Text.ToleranceProfileTitle;
        /// <summary>
        /// Id of the profile being edited. TestToleranceProfileName uses it so a profile may keep
        /// its own name.
        /// </summary>
        private ulong _toleranceProfileId;
        private readonly PendingIssueProvider _pendingIssueProvider = new PendingIssueProvider();

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException before
        /// any injected field is assigned. The activity starts in AwaitingStart.
        /// LinkedMinWeighGroups wraps _linkedMinWeighGroups, so later Clear and Add calls on the
        /// field show through the read-only view.
        /// </summary>
        public ToleranceProfileActivity(IModularBalance balance, IRecordService recordService, IWeightProvider weightProvider, IToleranceProfileManager toleranceProfileManager, ICalibrationManager calibrationManager, IMinWeighSettingsManager minWeighSettingsManager, ITypeDataStore typeDataStore, IBalanceInfo balanceInfo, IModularBalanceModelDecomposer decomposer, ICore core)
        {
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (toleranceProfileManager == null) throw new ArgumentNullException(nameof(toleranceProfileManager));
            if (calibrationManager == null) throw new ArgumentNullException(nameof(calibrationManager));
            if (minWeighSettingsManager == null) throw new ArgumentNullException(nameof(minWeighSettingsManager));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (weightProvider == null) throw new ArgumentNullException(nameof(weightProvider));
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
            _weightProvider = weightProvider;

            State = ToleranceProfileState.AwaitingStart;
            LinkedMinWeighGroups = new ReadOnlyObservableCollection<IMinWeighGroup>(_linkedMinWeighGroups);
        }

        /// <summary>
        ///     Gets the serviceToleranceprofile.
        /// </summary>
        public IServiceToleranceProfile ServiceToleranceProfile
        {
            get => _serviceToleranceProfile;
            private set => _serviceToleranceProfile = value;
        }

        /// <summary>
        ///     Gets  minweighSettingsList.
        /// </summary>
        public ReadOnlyObservableCollection<IMinWeighSettings> MinWeighSettingsCollection { get; private set; }

        /// <summary>
        ///     Gets the minWeighGroup.
        /// </summary>
        public ReadOnlyObservableCollection<IMinWeighGroup> MinWeighGroups { get; private set; }

        /// <summary>
        ///     Gets the linkedMinWeighGroup.
        /// </summary>
        public ReadOnlyObservableCollection<IMinWeighGroup> LinkedMinWeighGroups { get; }

        /// <summary>
        ///     Gets the toleranceProfile list.
        /// </summary>
        public ReadOnlyObservableCollection<IToleranceProfile> ToleranceProfiles { get; private set; }

        /// <summary>
        ///     Gets the calibration list.
        /// </summary>
        public ReadOnlyObservableCollection<ICalibration> ActivityCalibrations { get; private set; }

        /// <summary>
        ///     Gets and sets the weighing mode list.
        /// </summary>
        public IList<WeighingMode> WeighingModesList
        {
            // Equals on two lists compares references. Only assigning a different list instance
            // therefore marks data modified and raises a notification, and null is ignored.
            // GetWeighingModeList refills the current list in place, so its result triggers
            // neither, which is why LoadDataFromBalance raises WeighingModesList itself.
            get => _weighingModeList; protected set
            {
                if (!Equals(value, _weighingModeList) && value != null)
                {
                    _weighingModeList = value;
                    AreDataModified = true;
                    RaisePropertyChanged("WeighingModesList");
                }
            }
        }

        public ITotalRangeDefinition TotalRangeDefinition
        {
            // Plain setter without change notification; the range setters read the value at the
            // moment they validate.
            get => _totalRangeDefinition; set
            {
                _totalRangeDefinition = value;
            }
        }

        /// <summary>
        ///     Gets and sets the value release list.
        /// </summary>
        public IList<ValueRelease> ValueReleaseList
        {
            // Follows the same reference rule as WeighingModesList. GetValueReleaseList returns
            // the same instance, so this setter does nothing when LoadDataFromBalance assigns that
            // result.
            get => _valueReleaseList; protected set
            {
                if (!Equals(value, _valueReleaseList) && value != null)
                {
                    _valueReleaseList = value;
                    AreDataModified = true;
                    RaisePropertyChanged("ValueReleaseList");
                }
            }
        }

        /// <summary>
        ///     Gets and sets the environment mode list.
        /// </summary>
        public IList<EnvironmentMode> EnvironmentModeList
        {
            get => _environmentModeList; protected set
            {
                if (!Equals(value, _environmentModeList) && value != null)
                {
                    _environmentModeList = value;
                    AreDataModified = true;
                    RaisePropertyChanged("EnvironmentModeList");
                }
            }
        }

        /// <summary>
        ///     Gets and sets the readability list.
        /// </summary>
        public ObservableCollection<Readability> ReadabilitiesList
        {
            // Unlike the other list setters, this one leaves AreDataModified untouched.
            get => _readabilitiesList; protected set
            {
                if (!Equals(value, _readabilitiesList) && value != null)
                {
                    _readabilitiesList = value;
                    RaisePropertyChanged("ReadabilitiesList");
                }
            }
        }

        /// <summary>
        ///     Gets and sets the selected unit cout value
        /// </summary>
        public int SelectedUnitsCount
        {
            get => _selectedUnitsCount;
            // The count is stored in every state, but only the new-profile and edit-profile steps
            // mark data modified. Reset relies on this by switching to InResetMode before it sets
            // the count to zero.
            set
            {
                _selectedUnitsCount = value;
                if (State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
            }
        }

        /// <summary>
        ///     Gets and sets whether the profile is the default one.
        /// </summary>
        public bool ActIsDefault
        {
            get => _actIsDefault;
            // The check runs before the assignment, so it compares against the old value. In the
            // creation step only a real change marks data modified; in the edit step any
            // assignment does, even of the same value.
            set
            {
                if ((State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation && _actIsDefault != value)  || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
                _actIsDefault = value;
            }
        }
        public IEnumerable<Unit> AllowedUnits
        {
            get => _allowedUnits;
            protected set
            {
                // Null is accepted. Equals(null, null) is true, so assigning null twice raises
                // only once.
                if (!Equals(value, _allowedUnits))
                {
                    _allowedUnits = value;
                    RaisePropertyChanged("AllowedUnits");
                }
            }
        }

        public ToleranceProfileState State
        {
            get => _state;
            protected set
            {
                // Raises only on an actual change, so setting the state already held raises
                // nothing.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Set by LoadDataFromBalance: false when the device queries succeeded, true when the
        /// values came from the type-data fallback.
        /// </summary>
        public bool IsLftBalance { get; set; }

        /// <summary>
        /// Public field whose instance is never replaced; the manager clears and regenerates its
        /// contents.
        /// </summary>
        public ObservableCollection<IToleranceProfileExtended> ToleranceProfilesExtended = new ObservableCollection<IToleranceProfileExtended>();

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization refuses to run without a connected core, and the base initialization
            // is skipped in that case.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            BalanceMode mode;
            try
            {
                mode = await _balance.GetBalanceModeAsync(cancellationToken);
            }
            catch (Exception e)
            {
                // Any failure reading the mode, cancellation included, is logged at debug level.
                // Activation then ends in AwaitingConnectionErrorConfirmation without loading
                // data, and Proceed from that state calls Finish.
                _logger.Debug(e);
                State = ToleranceProfileState.AwaitingConnectionErrorConfirmation;
                return;
            }
            
            if (mode != BalanceMode.User)
            {
                // SwitchingMode is set before the awaited switch so listeners see it during the
                // switch. When the balance is already in User mode, neither the switch nor this
                // state happens.
                State = ToleranceProfileState.SwitchingMode;
                await _balance.SetBalanceModeAsync(BalanceMode.User, cancellationToken, true);
            }

            await LoadDataFromBalance(cancellationToken);
        }

        /// <summary>
        /// Refreshes profiles, their extended view and the min-weigh data from the managers. It
        /// does not reload calibrations or device capabilities; Reset uses it.
        /// </summary>
        private async Task Reload(CancellationToken cancellationToken)
        {
            await _toleranceProfileManager.LoadToleranceProfiles(cancellationToken);
            ToleranceProfiles = _toleranceProfileManager.ToleranceProfiles;
            RaisePropertyChanged("ToleranceProfiles");

            // The manager receives the profiles together with the existing extended collection.
            // AddInformationToToleranceProfileExtended then adds min-weigh and certificate details
            // to whatever entries that collection holds.
            _toleranceProfileManager.GenerateToleranceProfilesExtended(ToleranceProfiles, ToleranceProfilesExtended);
            AddInformationToToleranceProfileExtended();
            RaisePropertyChanged("ToleranceProfilesExtended");

            await _minWeighSettingsManager.LoadMinWeighSettingsCollectionAsync(cancellationToken);
            MinWeighSettingsCollection = _minWeighSettingsManager.MinWeighSettingsCollection;
            RaisePropertyChanged("MinWeighSettingsCollection");
            MinWeighGroups = _minWeighSettingsManager.MinWeighGroups;
            RaisePropertyChanged("MinWeighGroups");
        }

        /// <summary>
        /// Loads everything the workflow needs in a fixed order. Calibrations come first because
        /// AddInformationToToleranceProfileExtended matches profiles against ActivityCalibrations.
        /// Min-weigh groups are loaded before the extended profiles are built because
        /// IsMinWeighLinked walks MinWeighGroups. On success, the first workflow state is chosen
        /// from the profile count.
        /// </summary>
        private async Task LoadDataFromBalance(CancellationToken cancellationToken)
        {
            try
            {
                //##############Calibrations#################
                await _calibrationManager.LoadCalibrations(cancellationToken);
                ActivityCalibrations = _calibrationManager.Calibrations;
                RaisePropertyChanged("ActivityCalibrations");

                //##############ToleranceProfiles#################
                await _toleranceProfileManager.LoadToleranceProfiles(cancellationToken);
                ServiceToleranceProfile = _toleranceProfileManager.ServiceToleranceProfile;
                ToleranceProfiles = _toleranceProfileManager.ToleranceProfiles;

                // Missing profiles or a missing service profile stop loading here. The return
                // leaves the whole method, so the state selection at the end cannot overwrite
                // NoDataFound.
                if (ToleranceProfiles == null || ServiceToleranceProfile == null)
                {
                    State = ToleranceProfileState.NoDataFound;
                    return;
                }

                RaisePropertyChanged("ToleranceProfiles");

                //##############MinWeigh#################
                await _minWeighSettingsManager.LoadMinWeighSettingsCollectionAsync(_commandCancellationTokenSource.Token);
                MinWeighSettingsCollection = _minWeighSettingsManager.MinWeighSettingsCollection;
                RaisePropertyChanged("MinWeighSettingsCollection");
                MinWeighGroups = _minWeighSettingsManager.MinWeighGroups;
                RaisePropertyChanged("MinWeighGroups");

                // All three bit masks must be assigned before the mode lists are built. The query
                // path and the fallback both set all three, and every other exit returns.
                int actFilter;
                int actEnvironments;
                int actValueReleases;

                // First source: the device and the weight provider are asked directly. An
                // exception from any of these calls switches to the type-data fallback, which then
                // overwrites every value this block sets.
                try
                {
                    // Loads the table with the acceptable enviroment and filter settings, depending on setup

                    actFilter = await _minWeighSettingsManager.GetAllowedFiltersAsync(cancellationToken);
                    actEnvironments = await _minWeighSettingsManager.GetAllowedEnvironmentsAsync(cancellationToken);
                    actValueReleases = await _minWeighSettingsManager.GetAllowedValueReleasesAsync(cancellationToken);
                    // Readabilities come from the balance itself and depend on the device setup.
                    IList<Readability> readabilities = await _balance.GetReadabilities(cancellationToken);
                    
                    // Cleared and refilled in place so the observable collection raises its own
                    // change events. The null-conditional calls turn a null list into a no-op.
                    ReadabilitiesList?.Clear();
                    {
                        foreach (Readability readability in readabilities) 
                        {
                            ReadabilitiesList?.Add(readability);
                        }
                    }
                    // The AllowedUnits setter raises only on change. The explicit notification
                    // makes listeners re-read even when the provider returns the same instance.
                    AllowedUnits = await _weightProvider.GetSelectableUnits(cancellationToken);
                    RaisePropertyChanged("AllowedUnits");

                    AutoZeroFunctionSettings = await _minWeighSettingsManager.GetIsAutoZeroChangeable(cancellationToken);

                    TotalRangeDefinition = await _minWeighSettingsManager.GetTotalRangeDefinitionAsync(cancellationToken);

                    IsLftBalance = false;
                }
                catch (Exception)
                {
                    // Fallback source: values are read from fixed entries of the type data. The KD
                    // element supplies filters, environments, value releases, units and
                    // readabilities, and the ST element supplies the range limit and the auto-zero
                    // value.
                    try
                    {
                        DataForLftBalances dataForLftBalances = new DataForLftBalances(_typeDataStore, _balanceInfo, _decomposer, _balance);
                        TypeDataElement typeDataElement = await dataForLftBalances.GetDataForLftBalances(TypeDataElementType.KD, cancellationToken);
                        actFilter = dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0348", 2);
                        actEnvironments = dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0371", 2);
                        actValueReleases = dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0372", 2);

                        // The units entry is read as an integer and cast to uint before
                        // UnitsFromFile turns it into a unit list.
                        AllowedUnits = dataForLftBalances.UnitsFromFile((uint)dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0320", 2));
                        IList<Readability> actReadabilities = Readabilities.GetReadabilities(dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0959", 2));

                        ReadabilitiesList?.Clear();
                        foreach (Readability readability in actReadabilities)
                        {
                            ReadabilitiesList?.Add(readability);
                        }

                        typeDataElement = await dataForLftBalances.GetDataForLftBalances(TypeDataElementType.ST, cancellationToken);
                        // Only the upper limit comes from type data here; the remaining
                        // constructor arguments are zeros. The SmallestNetWeight and UpperMwLimit
                        // setters later validate against this limit in grams.
                        TotalRangeDefinition = new TotalRangeDefinition(0, new Weight(0), dataForLftBalances.GetWeightDataFromXpEntry(typeDataElement, "XP0339", 4), 0, 0);

                        var autoTarOffValue = dataForLftBalances.GetIntDataFromXpEntry(typeDataElement, "XP0330", 3);

                        // A type-data value of 2 or more enables auto-zero settings. For example,
                        // 1 gives false and 3 gives true.
                        AutoZeroFunctionSettings = autoTarOffValue >= 2;
                        IsLftBalance = true;
                    }
                    catch (Exception)
                    {
                        // Both sources have failed. From this state, Proceed can only finish the
                        // activity.
                        State = ToleranceProfileState.AwaitingNoMasterFileDataFoundConfirmation;
                        return;
                    }
                }

                // This step is reached only after actFilter, actEnvironments and actValueReleases
                // were set, either by the device queries or by the type-data fallback.
                WeighingModesList = GetWeighingModeList(actFilter);
                // Each helper turns its mask into the list of allowed enum values; the helper
                // comments give worked examples.
                ValueReleaseList = GetValueReleaseList(actValueReleases);
                EnvironmentModeList = GetEnvironmentModeList(actEnvironments);

                // The extended profiles are built only now, after min-weigh groups and
                // calibrations are in place.
                _toleranceProfileManager.GenerateToleranceProfilesExtended(ToleranceProfiles, ToleranceProfilesExtended);
                AddInformationToToleranceProfileExtended();

                if (ToleranceProfilesExtended != null)
                {
                    RaisePropertyChanged("ToleranceProfilesExtended");
                }

                if (ReadabilitiesList != null)
                {
                    RaisePropertyChanged("ReadabilitiesList");
                }

                if (WeighingModesList != null)
                {
                    RaisePropertyChanged("WeighingModesList");
                }

                RaisePropertyChanged("AutoZeroFunctionSettings");

                if (ValueReleaseList != null)
                {
                    RaisePropertyChanged("ValueReleaseList");
                }

                // Loading is not a user edit, so the flag is cleared once all values are in place.
                AreDataModified = false;
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                // Connector failures are reported as a missing connection, the same exception the
                // activation checks throw.
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // Any other failure leaves the activity in Error and still propagates to the
                // caller.
                State = ToleranceProfileState.Error;
                throw;
            }

            // This runs after a successful load and also after a swallowed cancellation. An empty
            // profile list goes straight to creation; a non-empty or null list goes to selection.
            try
            {
                if (ToleranceProfiles != null && ToleranceProfiles.Count == 0)
                {
                    State = ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation;
                }
                else
                {
                    State = ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation;
                }
            }
            catch (Exception)
            {
                State = ToleranceProfileState.Error;
            }
        }

        /// <summary>
        ///     Tests that the value is greater than the reference.
        /// </summary>
        /// <param name="value">Value from top range</param>  
        /// <param name="reference">Value from bottom range</param>
        private void TestRange(string value, string reference)
        {
            // Commas and apostrophes both become the decimal point, so either regional style
            // parses under the invariant culture. For example, value "1,5" against reference "1.5"
            // gives 1.5 ≤ 1.5 and throws.
            value = value.Replace(",", ".");
            value = value.Replace("'", ".");
            reference = reference.Replace("'", ".");
            reference = reference.Replace(",", ".");

            // If either string fails to parse, no ordering is enforced and nothing is thrown. This
            // is the case, for example, while the lower range is still empty.
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal resultValue))
            {
                if (decimal.TryParse(reference, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal resultReference))
                {
                    if (resultValue <= resultReference)
                    {
                        throw new ArgumentException(Text.MinWeighRangeProblem);
                    }
                }
            }
        }

        protected override void OnDeactivate()
        {
            // Deactivation only marks the workflow finished; it writes no record and raises no
            // completion.
            State = ToleranceProfileState.Finished;
        }

        public bool AreDataModified { get; set; }

        /// <summary>
        /// Either the activity's own edits or the weighing-settings flag makes the activity report
        /// unsaved data.
        /// </summary>
        public override bool HasUnsavedData => AreDataModified || HasUnsavedWeighingSettingsData;

        #region StateMachine

        /// <summary>
        /// For each extended profile, sets HasMinWeigh from the loaded min-weigh groups. It also
        /// copies the certificate id of the calibration whose Id equals the profile's
        /// CalibrationId; without a match, the certificate id is left as it was. MinWeighGroups and
        /// ActivityCalibrations must already be loaded, because foreach over a null collection
        /// throws.
        /// </summary>
        private void AddInformationToToleranceProfileExtended()
        {
            foreach (IToleranceProfileExtended toleranceProfileExtended in ToleranceProfilesExtended)
            {
                toleranceProfileExtended.HasMinWeigh = IsMinWeighLinked(toleranceProfileExtended.Id);

                foreach (ICalibration calibration in ActivityCalibrations)
                {
                    if (toleranceProfileExtended.CalibrationId == calibration.Id)
                    {
                        toleranceProfileExtended.CalibrationCertificateId = calibration.CertificateId;
                    }
                }
            }
        }

        /// <summary>
        /// Undo is offered in every state except AwaitingStart.
        /// </summary>
        public bool CanUndo()
        {
            if (State == ToleranceProfileState.AwaitingStart)
                return false;
            return true;
        }

        /// <summary>
        /// Moves forward from the step named by the argument, not from the current State, so the
        /// caller must pass the step it is showing. A state without a case leaves State unchanged.
        /// For example, an existing profile with calibrations goes selection, then edit finish,
        /// then calibration selection, then TestMinWeighInternalConfirmantion.
        /// </summary>
        public async Task Proceed(ToleranceProfileState calibrationState)
        {
            switch (calibrationState)
            {
                case ToleranceProfileState.AwaitingStart:
                    // Uses the same rule as the end of LoadDataFromBalance, where a null list
                    // counts as non-empty.
                    if (ToleranceProfiles != null && ToleranceProfiles.Count == 0)
                    {
                        State = ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation;
                    }
                    else
                    {
                        State = ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation;
                    }
                    break;
                case ToleranceProfileState.StartAgain:
                    await Reset();
                    break;
                case ToleranceProfileState.AwaitingNewToleranceProfileSelectionConfirmation:
                    State = ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation;
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation:
                    State = ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation;
                    break;
                case ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation:
                case ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation:
                    // The calibration step is chosen only when at least one calibration is loaded.
                    // A null ActivityCalibrations makes the lifted comparison false and leads to
                    // the without-calibration step.
                    if (ActivityCalibrations?.Count > 0)
                    {
                        State = ToleranceProfileState.AwaitingToleranceProfileCalibrationSelectionConfirmation;
                    }
                    else
                    {
                        State = ToleranceProfileState.AwaitingToleranceProfileWithoutCalibrationConfirmation;
                    }
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileCalibrationSelectionConfirmation:
                    // After a calibration is chosen, the workflow goes on to the internal
                    // min-weigh test step.
                    State = ToleranceProfileState.TestMinWeighInternalConfirmantion;
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileWithoutCalibrationConfirmation:
                    State = ToleranceProfileState.AwaitingToleranceProfileFilterSettingsConfirmation;
                    break;
                case ToleranceProfileState.AwaitingWrongSelectionConfirmation:
                    State = ToleranceProfileState.AwaitingToleranceProfileFilterSettingsConfirmation;
                    break;
                case ToleranceProfileState.AwaitingLoadingToleranceProfileToBalanceConfirmation:
                    State = ToleranceProfileState.WaitForFinish;
                    break;
                case ToleranceProfileState.AwaitingMinWeighValidationConfirmation:
                case ToleranceProfileState.AwaitingToleranceProfileFilterSettingsConfirmation:
                case ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation:
                case ToleranceProfileState.AwaitingWithoutMinweighConfirmation:
                    // The filter step and every min-weigh outcome converge on the load-to-balance
                    // confirmation, which leads to WaitForFinish and then to Finish.
                    State = ToleranceProfileState.AwaitingLoadingToleranceProfileToBalanceConfirmation;
                    break;
                case ToleranceProfileState.AwaitingConnectionErrorConfirmation:
                case ToleranceProfileState.WaitForFinish:
                    // Error confirmations and the final steps all end through Finish, which writes
                    // a record only if a profile was saved.
                    Finish();
                    break;
                case ToleranceProfileState.ReadyToFinish:
                    Finish();
                    break;
                case ToleranceProfileState.AwaitingNoDataFoundConfirmation:
                case ToleranceProfileState.AwaitingNoMasterFileDataFoundConfirmation:
                    Finish();
                    break;
                case ToleranceProfileState.NoDataFound:
                    State = ToleranceProfileState.AwaitingNoDataFoundConfirmation;
                    break;
            }
        }

        /// <summary>
        /// Reverse of Proceed, also keyed on the step passed in. The no-op cases and any unlisted
        /// state leave State unchanged.
        /// </summary>
        public async Task Back(ToleranceProfileState calibrationState)
        {
            switch (calibrationState)
            {
                case ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation:
                case ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation:
                    // Leaving the editor discards edits: the flag is cleared and Reset reloads
                    // from the managers. The state is then chosen again by whether any extended
                    // profiles remain.
                    AreDataModified = false;
                    await Reset();
                    if (ToleranceProfilesExtended.Count > 0)
                    {
                        State = ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation;
                    }
                    else
                    {
                        State = ToleranceProfileState.AwaitingNewToleranceProfileSelectionConfirmation;
                    }
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileCalibrationSelectionConfirmation:
                case ToleranceProfileState.AwaitingToleranceProfileWithoutCalibrationConfirmation:
                    State = ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation;
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileFilterSettingsConfirmation:
                    // Going back from filter settings always returns to the without-calibration
                    // step.
                    State = ToleranceProfileState.AwaitingToleranceProfileWithoutCalibrationConfirmation;
                    break;
                case ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation:
                case ToleranceProfileState.AwaitingWithoutMinweighConfirmation:
                    State = ToleranceProfileState.AwaitingToleranceProfileCalibrationSelectionConfirmation;
                    break;
                case ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation:
                    break;
                case ToleranceProfileState.AwaitingNewToleranceProfileSelectionConfirmation:
                    break;
                case ToleranceProfileState.AwaitingFilterSettingsConfirmation:
                    break;
                case ToleranceProfileState.AwaitingLoadingToleranceProfileToBalanceConfirmation:
                    break;
                case ToleranceProfileState.AwaitingMinWeighValidationConfirmation:
                    break;
            }
        }

        /// <summary>
        /// Sets any state directly, bypassing the transition rules of Proceed and Back.
        /// </summary>
        public void SetState(ToleranceProfileState calibrationState)
        {
            State = calibrationState;
        }

        /// <summary>
        /// Returns to the start of the workflow with reloaded data. InResetMode is set first so the
        /// SelectedUnitsCount setter below does not mark data modified. The extended list is
        /// cleared and announced as empty before the reload. Calibrations are not reloaded from the
        /// device, only re-read from the manager.
        /// </summary>
        public async Task Reset()
        {
            State = ToleranceProfileState.InResetMode;
            AreDataModified = false;
            HasUnsavedWeighingSettingsData = false;
            SelectedUnitsCount = 0;
            ToleranceProfilesExtended.Clear();
            RaisePropertyChanged("ToleranceProfilesExtended");
            await Reload(CancellationTokenSource.Token);
            UpdateToleranceProfilesExtended();
            UpdateCalibrations();
            // An empty list leads to AwaitingNewToleranceProfileSelectionConfirmation, not
            // straight to creation as in LoadDataFromBalance. Proceed from that state then opens
            // creation.
            if (ToleranceProfilesExtended.Count > 0)
            {
                State = ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation;
            }
            else
            {
                State = ToleranceProfileState.AwaitingNewToleranceProfileSelectionConfirmation;
            }
        }

        public void InitCalState()
        {
            State = ToleranceProfileState.AwaitingStart;
        }

        /// <summary>
        /// Restarts the workflow state and writes a record of the last save, if there was one,
        /// without completing the activity.
        /// </summary>
        public void Repeat()
        {
            State = ToleranceProfileState.AwaitingStart;
            CreateReport();
        }

        /// <summary>
        /// Completes the activity without writing a record.
        /// </summary>
        public void Close()
        {
            State = ToleranceProfileState.Finished;
            RaiseCompleted();
        }

        /// <summary>
        /// Sets Finished before writing the record and raising completion.
        /// </summary>
        public void Finish()
        {
            State = ToleranceProfileState.Finished;
            CreateReport();
            RaiseCompleted();
        }

        #endregion

        #region Setting in Balance

        /// <summary>
        /// Create Report from Activity 
        /// </summary>
        private void CreateReport()
        {
            // Without a prior SaveToleranceProfileAsync there is nothing to report, so no record
            // is started.
            if (_savedToleranceProfilesExtended == null)
            {
                return;
            }
            
            // The record holds profile, calibration, weighing settings, a min-weigh summary and
            // then always three range blocks. Fields that do not apply get the translatable NA
            // key, so every record carries the same set of keys. Values are formatted with the
            // current culture.
            _recordService.StartRecord(GetType().FullName);
            FormattedResult result = new FormattedResult();

            result.AppendTitle(new Title { Key = "Balance:ToleranceProfile" });
            result.AppendParameter(new Parameter { Key = "Balance:ID", Value = _savedToleranceProfilesExtended.Id.ToString(CultureInfo.CurrentCulture) });
            result.AppendParameter(new Parameter { Key = "Balance:Name", Value = _savedToleranceProfilesExtended.NewToleranceProfileName.ToString(CultureInfo.CurrentCulture) });
            result.AppendParameters(new TranslatableMultipleValuesParameter
            {
                Key = "Balance:AllowedUnits",
                Values = _savedUnits.AsEnumerable().GetKeys()
            });
            result.AppendParameter(new Parameter { Key = "Balance:IsDefault", Value = _savedToleranceProfilesExtended.IsDefault.ToString(CultureInfo.CurrentCulture) });

            result.AppendTitle(new Title { Key = "Balance:Calibration" });
            bool withCalibration = _savedCalibration != null;
            result.AppendParameter(new Parameter { Key = "Balance:WithCalibration", Value = withCalibration.ToString(CultureInfo.CurrentCulture) });
            if (withCalibration)
            {
                if (_savedCalibration != null)
                {
                    result.AppendParameter(new Parameter { Key = "Balance:CalibrationId", Value = _savedCalibration.Id.ToString(CultureInfo.CurrentCulture) });
                    result.AppendParameter(new Parameter { Key = "Balance:CalibrationName", Value = _savedCalibration.Description.ToString(CultureInfo.CurrentCulture) });
                    result.AppendParameter(new Parameter { Key = "Balance:CertificateId", Value = _savedCalibration.CertificateId.ToString(CultureInfo.CurrentCulture) });
                }
            }
            else
            {
                result.AppendParameter(new TranslatableParameter { Key = "Balance:CalibrationId", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:CalibrationName", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:CertificateId", Value = "Balance:NA" });
            }

            result.AppendTitle(new Title { Key = "Balance:WeighingSettings" });
            // These come from the snapshot's WeighingSetting, which SaveToleranceProfileAsync took
            // from the calibration whenever one was chosen.
            result.AppendParameter(new TranslatableParameter { Key = "Balance:Environment", Value = EnumToTranslatableKey.GetKey(_savedToleranceProfilesExtended.WeighingSetting.EnvironmentMode) });
            result.AppendParameter(new TranslatableParameter { Key = "Balance:WeighingMode", Value = EnumToTranslatableKey.GetKey(_savedToleranceProfilesExtended.WeighingSetting.WeighingMode) });
            result.AppendParameter(new TranslatableParameter { Key = "Balance:ValueRelease", Value = EnumToTranslatableKey.GetKey(_savedToleranceProfilesExtended.WeighingSetting.ValueRelease) });
            result.AppendParameter(new TranslatableParameter { Key = "Balance:ZeroDriftCompensation", Value = EnumToTranslatableKey.GetKey(_savedToleranceProfilesExtended.WeighingSetting.AutoZero) });
            result.AppendParameter(new TranslatableParameter { Key = "Balance:Readability", Value = EnumToTranslatableKey.GetKey(_savedToleranceProfilesExtended.WeighingSetting.Readability) });

            result.AppendTitle(new Title { Key = "Balance:MinWeigh" });
            result.AppendParameter(new Parameter { Key = "Balance:WithMinWeigh", Value = _savedToleranceProfilesExtended.HasMinWeigh.ToString(CultureInfo.CurrentCulture) });
            var withMinWeigh = _savedToleranceProfilesExtended.HasMinWeigh;
            // The min-weigh summary needs the min-weigh flag, a calibration and at least one row.
            // Certificate, tolerance and both factors are read from the first row only.
            if (withMinWeigh && withCalibration && _savedMwSettings.Count > 0)
            {
                result.AppendParameter(new Parameter { Key = "Balance:CertificateId", Value = _savedMwSettings[0].CertificateId });
                result.AppendParameter(new Parameter { Key = "Balance:NumberOfRanges", Value = _savedMwCount.ToString(CultureInfo.CurrentCulture) });
                // The tolerance text gets " %" appended as entered; for example, "0,1" becomes
                // "0,1 %".
                string weighingTolerance = _savedMwSettings[0].Tolerance.ToString(CultureInfo.CurrentCulture) + " %";
                result.AppendParameter(new Parameter { Key = "Balance:WeighingTolerance", Value = weighingTolerance });
                result.AppendParameter(new Parameter { Key = "Balance:SafetyFactor", Value = _savedMwSettings[0].SafetyFactor });
                result.AppendParameter(new Parameter { Key = "Balance:ExpansionFactor", Value = _savedMwSettings[0].ExpansionFactor });
            }
            else
            {
                result.AppendParameter(new TranslatableParameter { Key = "Balance:CertificateId", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:NumberOfRanges", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:WeighingTolerance", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:SafetyFactor", Value = "Balance:NA" });
                result.AppendParameter(new TranslatableParameter { Key = "Balance:ExpansionFactor", Value = "Balance:NA" });
            }

            // Three range blocks are always written. With _savedMwCount = 2 and the min-weigh
            // conditions met, ranges 1 and 2 show values from rows 0 and 1, and range 3 shows NA.
            for (var i = 0; i < 3; i++)
            {
                result.AppendParameter(new Parameter { Key = "Balance:Range", Value = (i + 1).ToString(CultureInfo.CurrentCulture) });
                if (i < _savedMwCount && withMinWeigh && withCalibration && _savedMwSettings.Count > 0)
                {
                    // Numbers are written as entered, and units use the locale-invariant
                    // abbreviation.
                    result.AppendParameter(new Parameter { Key = "Balance:ToCapacity", Value = _savedMwSettings[i].TareValue + " " + UnitMethods.LocaleInvariantAbbreviation(_savedMwSettings[i].TareUnit) });
                    result.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = _savedMwSettings[i].SmallestNetWeightValue + " " + UnitMethods.LocaleInvariantAbbreviation(_savedMwSettings[i].SmallestNetWeightUnit) });
                }
                else
                {
                    result.AppendParameter(new TranslatableParameter { Key = "Balance:ToCapacity", Value = "Balance:NA" });
                    result.AppendParameter(new TranslatableParameter { Key = "Balance:SmallestNetWeight", Value = "Balance:NA" });
                }
            }

            // StartRecord above must come first; the finished part is then appended and the record
            // closed.
            _recordService.AppendPart(result);
            _recordService.FinishRecord();
        }

        #endregion

        #region DataTransfer

        /// <summary>
        /// Returns false without changing any state when the profile is null or the manager refuses
        /// the delete. On success it reloads profiles and min-weigh data, rebuilds the extended
        /// list, and picks the next state by whether any profile is left.
        /// </summary>
        public async Task<bool> DeleteToleranceProfile(IToleranceProfile toleranceProfile)
        {
            if (toleranceProfile == null)
            {
                return false;
            }
            if (!await _toleranceProfileManager.DeleteToleranceProfileAsync(toleranceProfile, GetCancellationToken()))
            {
                return false;
            }

            // Every manager call here takes a fresh token from GetCancellationToken.
            await _toleranceProfileManager.LoadToleranceProfiles(GetCancellationToken());
            ToleranceProfiles = _toleranceProfileManager.ToleranceProfiles;
            RaisePropertyChanged("ToleranceProfiles");

            _toleranceProfileManager.GenerateToleranceProfilesExtended(ToleranceProfiles, ToleranceProfilesExtended);
            AddInformationToToleranceProfileExtended();
            RaisePropertyChanged("ToleranceProfilesExtended");

            await _minWeighSettingsManager.LoadMinWeighSettingsCollectionAsync(GetCancellationToken());
            MinWeighSettingsCollection = _minWeighSettingsManager.MinWeighSettingsCollection;
            RaisePropertyChanged("MinWeighSettingsCollection");
            MinWeighGroups = _minWeighSettingsManager.MinWeighGroups;
            RaisePropertyChanged("MinWeighGroups");

            if (ToleranceProfiles.Count == 0)
            {
                State = ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation;
            }
            else
            {
                State = ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation;
            }

            return true;
        }
        
        /// <summary>
        /// Persists a new or edited profile and its min-weigh rows. The report snapshot and the
        /// flags on the passed profile are written before any device call, so they stay set even if
        /// a save fails. The branch conditions below do not overlap, so at most one profile save
        /// runs per call. Any failed save returns false in AwaitingWrongSelectionConfirmation;
        /// success ends in WaitForFinish.
        /// </summary>
        public async Task<bool> SaveToleranceProfileAsync(IToleranceProfileExtended toleranceProfileExtended, ICalibration calibration, WeighingSetting weighingSetting, List<Unit> selectedUnits, List<GuiMinWeighData> guiMinweighData, int mWCount, bool withWithoutMw, bool actIsDefault)
        {
            _savedToleranceProfilesExtended = toleranceProfileExtended;
            _savedUnits = selectedUnits;
            _savedMwSettings = guiMinweighData;
            _savedMwCount = mWCount;
            _savedCalibration = calibration;
            _savedToleranceProfilesExtended.HasMinWeigh = withWithoutMw;
            _savedToleranceProfilesExtended.IsDefault = actIsDefault;
            // For the snapshot, a chosen calibration's weighing setting takes precedence; the
            // manager calls below still receive the weighingSetting argument.
            _savedToleranceProfilesExtended.WeighingSetting = calibration != null ? calibration.WeighingSetting : weighingSetting;
            // Old min-weigh data is deleted first in two cases. One is a linked profile whose new
            // choice lacks a calibration or min-weigh; the other is any call with new rows about
            // to be written. A new profile is never linked, because IsMinWeighLinked treats id 0
            // as unlinked.
            if ((IsMinWeighLinked(toleranceProfileExtended.Id) && (calibration == null || !withWithoutMw)) || guiMinweighData.Count > 0)
            {
                await _minWeighSettingsManager.DeleteAllMinWeighDataAsync(toleranceProfileExtended.Id, mWCount, GetCancellationToken());
            }
            // new tolerance profile with calibration and min weigh data
            if (toleranceProfileExtended.Id == 0 && calibration != null && guiMinweighData.Count > 0)
            {
                // The name is kept because a new profile's id is known only after saving. The
                // profiles are reloaded, and the one with this name supplies the id written into
                // each row. If no such profile is found, or its id is 0, no rows are saved.
                string actToleranceProfileName = toleranceProfileExtended.NewToleranceProfileName;
                if (!await _toleranceProfileManager.SaveToleranceProfileAsync(toleranceProfileExtended, calibration, weighingSetting, selectedUnits, actIsDefault, GetCancellationToken()))
                {
                    State = ToleranceProfileState.AwaitingWrongSelectionConfirmation;
                    return false;
                }

                await _toleranceProfileManager.LoadToleranceProfiles(GetCancellationToken());
                ToleranceProfiles = _toleranceProfileManager.ToleranceProfiles;
                IToleranceProfile tempProfile = ToleranceProfiles.FirstOrDefault(x => x.Name == actToleranceProfileName);
                if (tempProfile != null && tempProfile.Id != 0)
                {
                    foreach (GuiMinWeighData item in guiMinweighData)
                    {
                        item.ToleranceProfileId = tempProfile.Id.ToString();
                        await _minWeighSettingsManager.SaveMinweighEntryAsync(GenerateMinWeighSettings(item), GetCancellationToken());
                    }
                }
            }

            if (toleranceProfileExtended.Id == 0 && calibration == null)
            {
                if (!await _toleranceProfileManager.SaveToleranceProfileAsync(toleranceProfileExtended, null, weighingSetting, selectedUnits, actIsDefault, GetCancellationToken()))
                {
                    State = ToleranceProfileState.AwaitingWrongSelectionConfirmation;
                    return false;
                }
            }

            if (toleranceProfileExtended.Id != 0 && calibration == null && guiMinweighData.Count == 0)
            {
                if (!await _toleranceProfileManager.SaveToleranceProfileAsync(toleranceProfileExtended, null, weighingSetting, selectedUnits, actIsDefault, GetCancellationToken()))
                {
                    State = ToleranceProfileState.AwaitingWrongSelectionConfirmation;
                    return false;
                }
            }

            if (calibration != null && guiMinweighData.Count == 0)
            {
                if (!await _toleranceProfileManager.SaveToleranceProfileAsync(toleranceProfileExtended, calibration, weighingSetting, selectedUnits, actIsDefault, GetCancellationToken()))
                {
                    State = ToleranceProfileState.AwaitingWrongSelectionConfirmation;
                    return false;
                }
            }

            // edit actual existing toleranceprofile with minw
            if (toleranceProfileExtended.Id > 0 && guiMinweighData.Count > 0)
            {
                // An existing profile's rows keep the ToleranceProfileId they already carry,
                // unlike the new-profile branch, which fills it in.
                if (!await _toleranceProfileManager.SaveToleranceProfileAsync(toleranceProfileExtended, calibration, weighingSetting, selectedUnits, actIsDefault, GetCancellationToken()))
                {
                    State = ToleranceProfileState.AwaitingWrongSelectionConfirmation;
                    return false;
                }
                foreach (GuiMinWeighData item in guiMinweighData)
                {
                    await _minWeighSettingsManager.SaveMinweighEntryAsync(GenerateMinWeighSettings(item), GetCancellationToken());
                }
                State = ToleranceProfileState.WaitForFinish;
            }

            // Reaching this point means no save reported failure.
            State = ToleranceProfileState.WaitForFinish;
            return true;
        }

        /// <summary>
        /// Disposes the previous source and returns the token of a new one, so every call gets an
        /// uncancelled token. Tokens handed out earlier belong to a disposed source.
        /// </summary>
        private CancellationToken GetCancellationToken()
        {
            _commandCancellationTokenSource?.Dispose();
            _commandCancellationTokenSource = null;
            _commandCancellationTokenSource = new CancellationTokenSource();
            return _commandCancellationTokenSource.Token;
        }
        #endregion

        #region Helpfunction

        /// <summary>
        /// Bit 0 is the least significant bit. For example, 22 (binary 10110) sets bits 1, 2 and 4
        /// and yields Fast, ReliablyAndFast and VeryReliably. Only bits 0 to 4 are mapped, so
        /// higher bits, including the sign bit of a negative mask, are ignored. The list is
        /// refilled in place and the same instance returned.
        /// </summary>
        public IList<ValueRelease> GetValueReleaseList(int actValueReleases)
        {
            ValueReleaseList.Clear();

            // A BitArray built from one int holds its 32 bits, lowest first; they become a 0/1
            // array of length 32.
            int[] valueReleaseValues = new BitArray(new[] { actValueReleases }).Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (var i = 0; i < valueReleaseValues.Length; i++)
            {
                if (valueReleaseValues[i] == 1)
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
        /// Bits 0 to 5 map to six environment modes. For example, 37 (binary 100101) yields
        /// VeryStable, Standard and Automatic.
        /// </summary>
        public IList<EnvironmentMode> GetEnvironmentModeList(int actEnvironments)
        {
            // This clears and refills the list in place. The EnvironmentModeList setter therefore
            // sees no new reference and raises nothing.
            EnvironmentModeList.Clear();

            int[] environmentModeValues = new BitArray(new[] { actEnvironments }).Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (int i = 0; i < environmentModeValues.Length; i++)
            {
                if (environmentModeValues[i] == 1)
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
        /// Bits 0 to 4 map to weighing modes. For example, 9 (binary 1001) yields NormalWeighing
        /// and CheckWeighing, and 0 leaves the list empty.
        /// </summary>
        public IList<WeighingMode> GetWeighingModeList(int filters)
        {
            WeighingModesList.Clear();
            int[] weighingModeValues = new BitArray(new[] { filters }).Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            for (int i = 0; i < weighingModeValues.Length; i++)
            {
                if (weighingModeValues[i] == 1)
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
        /// A profile counts as linked when some group's first min-weigh setting carries its id.
        /// Groups with an empty settings list are skipped, and only each group's first entry is
        /// checked. Id 0 is never linked. MinWeighGroups must be loaded before this call.
        /// </summary>
        public bool IsMinWeighLinked(ulong? toleranceProfileId)
        {
            if (toleranceProfileId == 0)
            {
                return false;
            }
            foreach (IMinWeighGroup minWeighGroup in MinWeighGroups)
            {
                if (minWeighGroup.MinWeighSettingsList.Count > 0)
                {
                    if (minWeighGroup.MinWeighSettingsList[0].ToleranceProfileId == toleranceProfileId)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refills the collection behind LinkedMinWeighGroups with the groups whose first setting
        /// belongs to the given profile. It uses the same first-entry rule as IsMinWeighLinked and
        /// also skips null settings lists. A null profile returns early and leaves the previous
        /// groups in place.
        /// </summary>
        public void GetLinkedMinWeigh(IToleranceProfileExtended toleranceProfileExtended)
        {
            if (toleranceProfileExtended == null)
            {
                return;
            }

            _linkedMinWeighGroups.Clear();

            foreach (IMinWeighGroup minWeighGroup in MinWeighGroups)
            {
                if (minWeighGroup.MinWeighSettingsList != null && minWeighGroup.MinWeighSettingsList.Count > 0)
                {
                    if (minWeighGroup.MinWeighSettingsList[0].ToleranceProfileId == toleranceProfileExtended.Id)
                        _linkedMinWeighGroups.Add(minWeighGroup);
                }
            }
            RaisePropertyChanged("LinkedMinWeighGroups");
        }

        /// <summary>
        /// Text that already contains a dot, or is null or empty, is returned unchanged. Otherwise
        /// commas and apostrophes become dots, so "1,25" becomes "1.25".
        /// </summary>
        private string ReplaceDecimalSign(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue) || stringValue.Contains("."))
            {
                return stringValue;
            }
            stringValue = stringValue.Replace(",", ".");
            stringValue = stringValue.Replace("'", ".");
            return stringValue;
        }

        /// <summary>
        /// Converts one row of strings into MinWeighSettings with invariant parsing, always with
        /// the same fixed min-weigh type. Text that is not a valid number makes a Parse call throw
        /// FormatException, which propagates out of SaveToleranceProfileAsync.
        /// </summary>
        private MinWeighSettings GenerateMinWeighSettings(GuiMinWeighData guiMinWeighData)
        {
            MinWeighSettings minWeighSettings = new MinWeighSettings();
            // ToleranceProfileId and Index must be plain integer text; the row's id must already
            // be the numeric profile id.
            minWeighSettings.ToleranceProfileId = ulong.Parse(guiMinWeighData.ToleranceProfileId, CultureInfo.InvariantCulture);
            minWeighSettings.IndexOfMinWeighSetting = int.Parse(guiMinWeighData.Index, CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighType = MinWeighType.StaticWithSynerexAlnolorCertivicate;
            minWeighSettings.MinWeighCertificateId = guiMinWeighData.CertificateId;
            minWeighSettings.MinWeighAccuracy = double.Parse(ReplaceDecimalSign(guiMinWeighData.Tolerance), CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighSafetyFactor = double.Parse(ReplaceDecimalSign(guiMinWeighData.SafetyFactor), CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighExpansionFactor = double.Parse(ReplaceDecimalSign(guiMinWeighData.ExpansionFactor), CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighTareValue = double.Parse(ReplaceDecimalSign(guiMinWeighData.TareValue), CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighTareUnit = guiMinWeighData.TareUnit;
            minWeighSettings.MinWeighValue = double.Parse(ReplaceDecimalSign(guiMinWeighData.SmallestNetWeightValue), CultureInfo.InvariantCulture);
            minWeighSettings.MinWeighUnit = guiMinWeighData.SmallestNetWeightUnit;
            return minWeighSettings;
        }
        
        /// <summary>
        /// The test method for the validity of the name
        /// </summary>
        /// <param name="value">The text string.</param>
        internal void TestStringValue(string value, int minLength, int maxLength)
        {
            // Rules are checked in order: null, empty, too long, too short, so the first failing
            // rule decides the message. A null value throws with the parameter name as its
            // message. CertificateId calls this with limits 1 to 32.
            if (value == null)
            {
                throw new ArgumentException(nameof(value));
            }
            if (value.Length == 0)
            {
                throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
            }
            if (value.Length > maxLength)
            {
                throw new ArgumentException(Text.ArgumentExceptionToLong);
            }
            if (value.Length < minLength)
            {
                throw new ArgumentException(Text.ArgumentExceptionToShort);
            }
        }

        /// <summary>
        /// Tests the decimal value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        internal void TestDecimalValue(string value, decimal minValue, decimal maxValue)
        {
            // Null and empty are rejected before parsing, and both bounds are inclusive. For
            // example, "10,5" with bounds 1 to 10 becomes 10.5 and throws as too big; text that
            // does not parse throws as invalid.
            if (value == null)
            {
                throw new ArgumentException(nameof(value));
            }
            if (value.Length == 0)
            {
                throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
            }

            value = value.Replace(",", ".");
            value = value.Replace("'", ".");
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal resultValue))
            {
                if (resultValue < minValue)
                {
                    throw new ArgumentException(Text.ArgumentExceptionToSmall);
                }
                if (resultValue > maxValue)
                {
                    throw new ArgumentException(Text.ArgumentExceptionToBig);
                }
            }
            else
            {
                throw new ArgumentException(Text.ArgumentExceptionInputNotValid);
            }
        }

        /// <summary>
        /// Decimal-place limits that the setters below pass on; for example, the safety factor
        /// accepts two decimals and the expansion factor none.
        /// </summary>
        public int MaxDecimalPlaces_WeighingTolerance => 8;
        public int MaxDecimalPlaces_SafetyFactor => 2;
        public int MaxDecimalPlaces_ExpansionFactor => 0;
        public int MaxDecimalPlaces_MinimumWeight => 9;
        public int MaxDecimalPlaces_SmallestNetWeight => 7;
        public int MaxDecimalPlaces_UpperMwLimit => 7;


        /// <summary>
        /// Maps DecimalUtility's result to an ArgumentException with a localized message, and the
        /// decimal-places message includes the allowed count. Any other result returns normally.
        /// </summary>
        private void TestDecimalValue(string value, decimal minValue, decimal maxValue, int decimals)
        {
            DecimalUtility.ErrorState checkResult = DecimalUtility.TestDecimalValue(value, minValue, maxValue, decimals);
            switch (checkResult)
            {
                case DecimalUtility.ErrorState.NullValue:
                    throw new ArgumentException(nameof(value));
                case DecimalUtility.ErrorState.EmptyValue:
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                case DecimalUtility.ErrorState.MoreThanMaxDecimalPlaces:
                    throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, decimals));
                case DecimalUtility.ErrorState.InputValueMustBeGreater:
                    throw new ArgumentException(Text.ArgumentExceptionToSmall);
                case DecimalUtility.ErrorState.InputValueMustBeSmaller:
                    throw new ArgumentException(Text.ArgumentExceptionToBig);
                case DecimalUtility.ErrorState.InvalidInput:
                    throw new ArgumentException(Text.ArgumentExceptionInputNotValid);
                default:
                    break;
            }
        }

        /// <summary>
        /// The backing strings start empty and are replaced only by values that passed validation.
        /// </summary>
        private string _safetyFactor = "";

        private string _expansionsFactor = "";


        private string _weighingTolerance = "";

        public string SafetyFactor
        {
            get => _safetyFactor;
            // Validation runs first, so an invalid value throws out of the setter and the old
            // value stays. Bounds 1 to 10 and two decimals are passed. Only the creation,
            // min-weigh generation and edit steps mark data modified.
            set
            {
                TestDecimalValue(value, 1.0M, 10.0M, MaxDecimalPlaces_SafetyFactor);
                if (State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation || State == ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
                _safetyFactor = value;
            }
        }

        public string ExpansionsFactor
        {
            get => _expansionsFactor;
            // Bounds 1 to 5 with no decimal places, under the same state rule as SafetyFactor.
            set
            {
                TestDecimalValue(value, 1.0M, 5.0M, MaxDecimalPlaces_ExpansionFactor);
                if (State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation || State == ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
                _expansionsFactor = value;
            }
        }

        public string WeighingTolerance
        {
            get => _weighingTolerance;
            // Bounds 0.01 to 10 with up to eight decimals, under the same state rule.
            set
            {
                TestDecimalValue(value, 0.01M,10.0M, MaxDecimalPlaces_WeighingTolerance);
                if (State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation || State == ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
                _weighingTolerance = value;
            }
        }

        private string _minimumWeight1 = "";
        private string _minimumWeight2 = "";
        private string _minimumWeight3 = "";

        public string MinimumWeight1
        {
            get => _minimumWeight1;
            // The upper bound is the current SmallestNetWeight1, or 0 when that is empty or not
            // positive. Every valid assignment marks data modified, whatever the state.
            set
            {
                TestDecimalValue(value, 0.000000001M, GenerateMinweighTestMaxParameter(SmallestNetWeight1), MaxDecimalPlaces_MinimumWeight);
                AreDataModified = true;
                _minimumWeight1 = value;
            }
        }

        public string MinimumWeight2
        {
            get => _minimumWeight2;
            // Same rule as MinimumWeight1, bounded by SmallestNetWeight2.
            set
            {
                TestDecimalValue(value, 0.000000001M, GenerateMinweighTestMaxParameter(SmallestNetWeight2), MaxDecimalPlaces_MinimumWeight);
                AreDataModified = true;
                _minimumWeight2 = value;
            }
        }

        public string MinimumWeight3
        {
            get => _minimumWeight3;
            // Same rule, bounded by SmallestNetWeight3.
            set
            {
                TestDecimalValue(value, 0.000000001M, GenerateMinweighTestMaxParameter(SmallestNetWeight3), MaxDecimalPlaces_MinimumWeight);
                AreDataModified = true;
                _minimumWeight3 = value;
            }
        }

        /// <summary>
        /// Reads commas and apostrophes as decimal points and returns the parsed value only if it
        /// is positive, otherwise 0. For example, "0,5" gives 0.5 and "" gives 0.
        /// </summary>
        private decimal GenerateMinweighTestMaxParameter(string smallestNetWeight)
        {
            smallestNetWeight = smallestNetWeight.Replace(",", ".");
            smallestNetWeight = smallestNetWeight.Replace("'", ".");

            if (decimal.TryParse(smallestNetWeight, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal resultSmallestNetWeight))
            {
                if (resultSmallestNetWeight > 0.0M)
                {
                    return resultSmallestNetWeight;
                }
            }
            return 0M;
        }

        private string _smallestNetWeight1 = "";
        private string _smallestNetWeight2 = "";
        private string _smallestNetWeight3 = "";

        public string SmallestNetWeight1
        {
            get => _smallestNetWeight1;
            // While TotalRangeDefinition is null, the assignment is silently ignored: no
            // validation, no change and no modified flag. Otherwise the bounds 0.000000001 to the
            // range's upper limit in grams and seven decimals are passed.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.000000001M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_SmallestNetWeight);
                    AreDataModified = true;
                    _smallestNetWeight1 = value;
                }
            }
        }

        public string SmallestNetWeight2
        {
            get => _smallestNetWeight2;
            // Same rule as SmallestNetWeight1.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.000000001M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_SmallestNetWeight);
                    AreDataModified = true;
                    _smallestNetWeight2 = value;
                }
            }
        }
        public string SmallestNetWeight3
        {
            get => _smallestNetWeight3;
            // Same rule as SmallestNetWeight1.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.000000001M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_SmallestNetWeight);
                    AreDataModified = true;
                    _smallestNetWeight3 = value;
                }
            }
        }
        private string _upperMwLimit1 = "";
        private string _upperMwLimit2 = "";
        private string _upperMwLimit3 = "";
        public string UpperMwLimit1
        {
            get => _upperMwLimit1;
            // Bounds run from 0 to the upper limit in grams, or 0 to 0 without a range definition.
            // TestRange then requires the value to be greater than zero. A missing
            // TotalRangeDefinition does not skip validation here, and the setter raises its own
            // notification.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.00000000M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_UpperMwLimit);
                }
                else
                {
                    TestDecimalValue(value, 0.00000000M, 0M, MaxDecimalPlaces_UpperMwLimit);
                }
                TestRange(value, "0.0");
                _upperMwLimit1 = value;
                AreDataModified = true;
                RaisePropertyChanged("UpperMwLimit1");
            }
        }
        public string UpperMwLimit2
        {
            get => _upperMwLimit2;
            // Must also exceed UpperMwLimit1; while that is still empty, TestRange cannot parse it
            // and enforces no order. For example, with UpperMwLimit1 at "10", assigning "5"
            // throws.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.000000001M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_UpperMwLimit);
                }
                else
                {
                    TestDecimalValue(value, 0.000000001M, 0M, MaxDecimalPlaces_UpperMwLimit);
                }
                TestRange(value, UpperMwLimit1);
                _upperMwLimit2 = value;
                AreDataModified = true;
                RaisePropertyChanged("UpperMwLimit2");
            }
        }
        public string UpperMwLimit3
        {
            get => _upperMwLimit3;
            // Must exceed UpperMwLimit2, so the three limits rise strictly from range to range.
            set
            {
                if (TotalRangeDefinition != null)
                {
                    TestDecimalValue(value, 0.000000001M, TotalRangeDefinition.UpperLimit.Gram, MaxDecimalPlaces_UpperMwLimit);
                }
                else
                {
                    TestDecimalValue(value, 0.000000001M, 0M, MaxDecimalPlaces_UpperMwLimit);
                }
                TestRange(value, UpperMwLimit2);
                _upperMwLimit3 = value;
                AreDataModified = true;
                RaisePropertyChanged("UpperMwLimit3");
            }
        }


        private string _certificateId = "";

        public string CertificateId
        {
            get => _certificateId;
            // The 1 to 32 character length is enforced in every state. The value is stored before
            // the state check, and only the min-weigh generation step marks data modified.
            set
            {
                TestStringValue(value, 1, 32);
                _certificateId = value;
                if (State == ToleranceProfileState.AwaitingGenerateMinWeighDataConfirmation)
                    AreDataModified = true;
            }
        }

        private string _toleranceProfileName = "";

        public string ToleranceProfileName
        {
            get => _toleranceProfileName;
            // The name rules apply only in the creation and edit steps; in any other state any
            // value, null included, is stored unchecked.
            set
            {
                 if (State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation || State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation)
                {
                    TestToleranceProfileName(value);
                }
                _toleranceProfileName = value;
                if (State == ToleranceProfileState.AwaitingNewToleranceProfileCreationConfirmation || State == ToleranceProfileState.AwaitingEditToleranceProfileFinishConfirmation)
                    AreDataModified = true;
            }
        }

        public ulong ToleranceProfileId
        {
            get => _toleranceProfileId;
            set => _toleranceProfileId = value;
        }

        /// <summary>
        /// Accepts 1 to 22 characters with no leading or trailing space. Only letters, digits,
        /// space, underscore and hyphen are allowed, case-insensitively, and no other saved profile
        /// may have the same name. For example, "Profile_A-1" passes and "Profil.1" fails the
        /// pattern.
        /// </summary>
        private void TestToleranceProfileName(string value)
        {
            int maxLength = 22;
            int minLength = 1;

            if (value == null)
            {
                throw new ArgumentException(nameof(value));
            }
            if (value.Length == 0)
            {
                throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
            }
            if (value.Length > maxLength)
            {
                // The message receives maxLength + 1, which is 23, the first length that is no
                // longer allowed.
                throw new ArgumentException(string.Format(Text.InputLengthMustBeSmaller, maxLength + 1));
            }
            if (value.Length < minLength)
            {
                throw new ArgumentException(string.Format(Text.InputLengthMustBeGreater, minLength - 1));
            }
            if (value.StartsWith(" ") || value.EndsWith(" "))
            {
                throw new ArgumentException(string.Format(Text.SpaceStartEndNotAllowed));
            }

            Regex regex = new Regex(@"^$|^[A-Z0-9 _-]+$", RegexOptions.IgnoreCase);

            if (!regex.IsMatch(value))
            {
                throw new ArgumentException(string.Format(Text.OnlyLettersAndNumbersPlus)); 
            }

            if (ToleranceProfilesExtended == null)
            {
                return;
            }

            // Names are compared with case-sensitive equality. Entries whose Id equals
            // ToleranceProfileId are skipped, and entries with Id 0 never count as duplicates.
            // ToleranceProfileId must therefore hold the edited profile's id before its name is
            // validated.
            foreach (IToleranceProfileExtended toleranceProfileExtended in ToleranceProfilesExtended)
            {
                if (toleranceProfileExtended.Name == value && ToleranceProfileId != toleranceProfileExtended.Id && toleranceProfileExtended.Id != 0)
                {
                    throw new ArgumentException(Text.ToleranceProfileNameAlreadyExists);
                }
            }
        }

        /// <summary>
        /// The pending-issue members delegate to the internal provider.
        /// </summary>
        public ReadOnlyObservableCollection<Issue> Issues => _pendingIssueProvider.Issues;
        public bool HasWarnings => _pendingIssueProvider.HasWarnings;
        public bool HasErrors => _pendingIssueProvider.HasErrors;

        /// <summary>
        /// Delegates to the manager; the new object is not added to ToleranceProfilesExtended here.
        /// </summary>
        public IToleranceProfileExtended CreateNewToleranceProfileExtended()
        {
            return _toleranceProfileManager.CreateNewToleranceProfileExtended();
        }

        /// <summary>
        /// Clears and notifies, then rebuilds from the current ToleranceProfiles through the
        /// manager and notifies again. Profiles are not reloaded from the device.
        /// </summary>
        public void UpdateToleranceProfilesExtended()
        {
            ToleranceProfilesExtended.Clear();
            RaisePropertyChanged("ToleranceProfilesExtended");
            _toleranceProfileManager.GenerateToleranceProfilesExtended(ToleranceProfiles, ToleranceProfilesExtended);
            AddInformationToToleranceProfileExtended();
            RaisePropertyChanged("ToleranceProfilesExtended");
        }

        /// <summary>
        /// Raising once with null and once with the manager's collection lets listeners see a
        /// change even when the manager returns the same instance. Calibrations are not reloaded
        /// from the device here.
        /// </summary>
        public void UpdateCalibrations()
        {
            ActivityCalibrations = null;
            RaisePropertyChanged("ActivityCalibrations");
            ActivityCalibrations = _calibrationManager.Calibrations;
            RaisePropertyChanged("ActivityCalibrations");
        }
        #endregion
    }
}
