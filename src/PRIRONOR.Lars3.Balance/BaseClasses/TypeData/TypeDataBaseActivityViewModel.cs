/*
 * Exposes a type data activity to the view. It forwards most state to the activity and turns the
 * activity's State into instruction text, button labels and enable flags. As the user types, it
 * narrows the list of balance models or moves the selection. In name mode, SearchText jumps to the
 * first model whose designation starts with the text. In TDNR mode, it cuts the list down to
 * models holding a matching Tdnr. Choosing a model rebuilds the Tdnr list through BalanceModel.
 * ProceedCommand either downloads the selected set or finishes, and every PropertyChanged from the
 * activity re-queries it and relays the matching view properties.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    public class TypeDataBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        
        #region member
        /// <summary>
        /// Shared by all instances and used only by Proceed to record failures.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        private readonly TypeDataBaseActivity _activity;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Filled in the constructor with the two search modes the user can pick.
        /// </summary>
        private ObservableCollection<SearchType> _availableSearchType = new ObservableCollection<SearchType>();
        /// <summary>
        /// Starts true and is flipped by OnSortBalanceModelList before each sort.
        /// </summary>
        private bool _sortAscending = true;
        #endregion

        #region general Properties

        public string Name
        {
            get
            {
                return _activity.Name;
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand OpenServiceManualCommand { get; }

        protected TypeDataBaseActivity Activity
        {
            get { return _activity; }
        }
        /// <summary>
        /// Maps each activity state to the instruction shown. Selected shows the same text as
        /// AwaitingSelection, and the mismatch and failed-download states carry a warning
        /// character. Any state not listed yields null.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case TypeDataActivityState.Initializing:
                    case TypeDataActivityState.AwaitingSelection:
                        return new Instruction(Text.SelectTypeDataInstruction);
                    case TypeDataActivityState.Selected:
                        return new Instruction(Text.SelectTypeDataInstruction);
                    case TypeDataActivityState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case TypeDataActivityState.AwaitingModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case TypeDataActivityState.Downloading:
                        return new Instruction(Text.DownloadingDataInstruction);
                    case TypeDataActivityState.ReadyToFinish:
                    case TypeDataActivityState.Finished:
                        return new Instruction(Text.DownloadFinishedInstruction, InstructionCharacter.Speech);
                    case TypeDataActivityState.QualityCodeMismatch:
                        return new Instruction(Text.QualityCodeMismatchInstruction, InstructionCharacter.Warning);
                    case TypeDataActivityState.ClusterCodeMismatch:
                        return new Instruction(Text.ClusterCodeMismatchInstruction, InstructionCharacter.Warning);
                    case TypeDataActivityState.DownloadFailed:
                        return new Instruction(Text.TdnrDownloadFailedInstruction, InstructionCharacter.Warning);
                    default:
                        return null;
                }
            }
        }

        public ObservableCollection<SearchType> AvailableSearchType
        {
            get { return _availableSearchType; }
            set
            {
                _availableSearchType = value;
                RaisePropertyChanged(nameof(AvailableSearchType));
            }
        }

        /// <summary>
        /// Set by the view when the selected set was picked from the Tdnr list. It turns on the
        /// cluster check in CanProceed and lets a model change clear that set.
        /// </summary>
        public bool IsTypeDataSetFromList { get; set; }

        public SearchType SelectedSearchType
        {
            get { return GetProperty<SearchType>(); }
            set { SetProperty(value); }
        }

        public System.Collections.Generic.List<BalanceModel> BalanceModelsList
        {
            get { return _activity.BalanceModelsList; }
            set { _activity.BalanceModelsList = value; }
        }

        /// <summary>
        /// Each change re-queries ProceedCommand, then updates the selected model and the list
        /// according to the search mode.
        /// </summary>
        public string SearchText
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();

                // By type name the list is left as it is and only the selection moves. For
                // example, typing "ab" is upper-cased to "AB" and selects the first model whose
                // designation starts with "AB". The selection is kept if it already is that model
                // or its full designation equals the text.
                if (SelectedSearchType == SearchType.SearchByTypeName)
                {
                    if (!string.IsNullOrEmpty(_activity.SearchText))
                    {
                        var searchTextUpper = SearchText.ToUpper();
                        if (searchTextUpper != SelectedBalanceModel?.Designation)
                        {
                            var find =
                                BalanceModelsList.Find(m => m.Designation.StartsWith(searchTextUpper));

                            if (find != null && SelectedBalanceModel != find)
                            {
                                SelectedBalanceModel = find;
                                RaisePropertyChanged(nameof(BalanceModelsList));
                            }
                            else 
                            {
                                // No designation matches, so the selection is dropped rather than
                                // left on a model that no longer fits the text.
                                if (find == null)
                                {
                                    SelectedBalanceModel = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Cleared text restores the full store list only when it was narrowed,
                        // judged by count, and clears the selection.
                        if (_activity.TypeDataStore.BalanceModels.Count != BalanceModelsList.Count)
                        {
                            BalanceModelsList = _activity.TypeDataStore.BalanceModels.ToList();
                            RaisePropertyChanged(nameof(BalanceModelsList));
                        }
                        SelectedBalanceModel = null;   
                    }
                }
                else
                {
                    // By TDNR the list itself is narrowed. It is first widened back to the whole
                    // store if an earlier search shrank it, so an edited prefix is matched against
                    // all models and not only the previous hits.
                    if (_activity.SearchText != string.Empty)
                    {
                        if (_activity.TypeDataStore.BalanceModels.Count != BalanceModelsList.Count)
                        {
                            BalanceModelsList = _activity.TypeDataStore.BalanceModels.ToList();
                            SelectedBalanceModel = null;
                        }

                        // Selects the first model owning any set whose Tdnr string starts with the
                        // text. With text "12", a model holding a set whose Tdnr reads "12…"
                        // qualifies.
                        var find =
                                BalanceModelsList.Find(
                                    m =>
                                    m.AllTypeDataSets.Any(
                                        x => (x.Tdnr.ToString().StartsWith(_activity.SearchText))));

                        if (find != null && SelectedBalanceModel != find)
                        {
                            SelectedBalanceModel = find;
                        }

                        // The list is then cut down to every model with at least one set whose
                        // Tdnr starts with the text, so the view shows only the hits.
                        if (_activity.SearchText == null)
                            BalanceModelsList =
                                _activity.TypeDataStore.BalanceModels.ToList();
                        else
                            BalanceModelsList =
                                BalanceModelsList.FindAll(
                                    m =>
                                    m.AllTypeDataSets.Any(
                                        x => (x.Tdnr.ToString().StartsWith(_activity.SearchText))));

                        RaisePropertyChanged(nameof(BalanceModelsList));
                    }
                    else
                    {
                        // Empty text in TDNR mode restores the full list when it was narrowed and
                        // clears the selection.
                        if (_activity.TypeDataStore.BalanceModels.Count != BalanceModelsList.Count)
                        {
                            BalanceModelsList = _activity.TypeDataStore.BalanceModels.ToList();
                        }
                        SelectedBalanceModel = null;
                    }
                }
            }
        }

        public BalanceModel SelectedBalanceModel
        {
            get { return GetProperty<BalanceModel>(); }

            set
            {
                // Compared against the activity's selection before SetProperty stores the new
                // value, so the flag reflects the real transition.
                bool changed = _activity.SelectedBalanceModel != value;
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedBalanceModel));
                if (changed)
                {
                    // Only a real change rebuilds the Tdnr list, so assigning the same model again
                    // keeps the current list.
                    UpdateTDNRList();
                }
                // A set picked from the old model's list does not belong to the new model. It is
                // therefore cleared and the activity goes back to AwaitingSelection.
                if (SelectedTypeDataSet != null  && IsTypeDataSetFromList && changed)
                {
                    IsTypeDataSetFromList = false;
                    SelectedTypeDataSet = null;
                    _activity.State = TypeDataActivityState.AwaitingSelection;
                }
            }
        }

        public System.Collections.Generic.List<TypeDataSet> TypeDataSetList
        {
            get { return _activity.TypeDataSetList; }
            set { _activity.TypeDataSetList = value; }
        }

        public string HwID
        {
            get { return _activity.HwID; }
            set { _activity.HwID = value; }
        }

        /// <summary>
        /// Builds the Tdnr list from the model the activity holds. Sets pass through
        /// TypeDataSetsByHwId, then GroupBy on Tdnr keeps the first set per Tdnr, so two sets
        /// sharing a Tdnr appear once. With no model selected the list becomes null.
        /// </summary>
        private void UpdateTDNRList()
        {
            var selectedBalanceModel = _activity.SelectedBalanceModel;
            TypeDataSetList = selectedBalanceModel?.TypeDataSetsByHwId("").GroupBy(o => o.Tdnr).Select(group => group.First()).ToList();
            RaisePropertyChanged(nameof(TypeDataSetList));
        }

        public bool IsSortedAscending
        {
            get { return _sortAscending; }
        }

        /// <summary>
        /// Each call reverses the direction, so the first call after construction sorts descending.
        /// </summary>
        public void OnSortBalanceModelList()
        {
            _sortAscending = !_sortAscending;
            RaisePropertyChanged(nameof(IsSortedAscending));
            SortBalanceModelList(_sortAscending);
        }

        /// <summary>
        /// Builds a new list ordered by designation and stores it in the activity rather than
        /// reordering in place, then notifies the view.
        /// </summary>
        public void SortBalanceModelList(bool sortAscending)
        {
            if (sortAscending)
            {
                BalanceModelsList = BalanceModelsList.OrderBy(o => o.Designation).ToList();
            }
            else
            {
                BalanceModelsList = BalanceModelsList.OrderByDescending(o => o.Designation).ToList();
            }
            
            RaisePropertyChanged(nameof(BalanceModelsList));
        }

        #endregion

        /// <summary>
        /// Both dependencies are required. The three registered names tie this view model's search
        /// type, search text and selected model to the activity's properties. The handler attached
        /// last keeps the view in step with later activity changes.
        /// </summary>
        public TypeDataBaseActivityViewModel(TypeDataBaseActivity activity, IMediaManager mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _mediaManager = mediaManager;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);

            RegisterProperty<string>(_activity, nameof(_activity.SelectedSearchType));
            RegisterProperty<string>(_activity, nameof(_activity.SearchText));
            RegisterProperty<string>(_activity, nameof(_activity.SelectedBalanceModel));
            _availableSearchType.Add(SearchType.SearchByTypeName);
            _availableSearchType.Add(SearchType.SearchByTDNR);
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public int ProgressPercent
        {
            get { return _activity.ProgressPercent; }
        }

        /// <summary>
        /// Shows the load label in states from which a download can start or restart, finish when
        /// ready to finish, and next otherwise.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case TypeDataActivityState.Selected:
                    case TypeDataActivityState.ClusterCodeMismatch:
                    case TypeDataActivityState.QualityCodeMismatch:
                    case TypeDataActivityState.DownloadFailed:
                        return Text.Load;
                    case TypeDataActivityState.ReadyToFinish:
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                    default:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }

        /// <summary>
        /// A set picked from the list with a bad cluster code never proceeds. Otherwise, Selected
        /// with a good quality code and no validation errors may proceed. Any other case may
        /// proceed only in ReadyToFinish or DownloadFailed, so those two states pass even with
        /// errors or a bad quality code.
        /// </summary>
        private bool CanProceed()
        {

            if (IsTypeDataSetFromList)
            {
                if (!_activity.IsClusterCodeOk())
                {
                    return false;
                }
            }

            var isCuqOk = _activity.IsQualityCodeOk();
            if (!(_activity.State == TypeDataActivityState.Selected && isCuqOk) || HasErrors)
            {
                if (_activity.State != TypeDataActivityState.ReadyToFinish && _activity.State != TypeDataActivityState.DownloadFailed)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Selected and DownloadFailed start a download, ReadyToFinish finishes, and other states
        /// do nothing.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                if (_activity.State == TypeDataActivityState.Selected || _activity.State == TypeDataActivityState.DownloadFailed)
                {
                    await _activity.DownloadSelectedTypeSet();
                }
                else if (_activity.State == TypeDataActivityState.ReadyToFinish)
                {
                    _activity.Finish();
                }
            }
            catch (Exception exception)
            {
                // As an async void method, an escaped exception would reach no caller, so every
                // failure is logged here instead.
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Virtual so subclasses can react to further activity properties.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for every activity property change, because the proceed conditions read State,
            // the quality code and the cluster code.
            ProceedCommand.RaiseCanExecuteChanged();
            switch (e.PropertyName)
            {
                case nameof(_activity.State):
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(CanSelect));
                    // Only at these states are the summary properties below raised for the view to
                    // read again.
                    if (_activity.State == TypeDataActivityState.Finished || _activity.State == TypeDataActivityState.AwaitingModeSwitch || _activity.State == TypeDataActivityState.AwaitingSelection)
                    {
                        RaisePropertyChanged(nameof(TdnrVisible));
                        RaisePropertyChanged(nameof(Model));
                        RaisePropertyChanged(nameof(IsModularBalance));
                        RaisePropertyChanged(nameof(MainModel));
                        RaisePropertyChanged(nameof(MainTdnr));
                        RaisePropertyChanged(nameof(MainTypeDataSets));
                        RaisePropertyChanged(nameof(HasMainTypeDataSets));
                        RaisePropertyChanged(nameof(HasNoMainTypeDataSets));
                        RaisePropertyChanged(nameof(TerminalModel));
                        RaisePropertyChanged(nameof(TerminalTdnr));
                        RaisePropertyChanged(nameof(TerminalTypeDataSets));
                        RaisePropertyChanged(nameof(HasTerminalTypeDataSets));
                        RaisePropertyChanged(nameof(HasNoTerminalTypeDataSets));

                    }
                    break;
                case nameof(_activity.BalanceModelsList):
                    RaisePropertyChanged(nameof(BalanceModelsList));
                    break;
                case nameof(_activity.TypeDataSetList):
                    RaisePropertyChanged(nameof(TypeDataSetList));
                    break;
            }
        }

        public bool TdnrVisible
        {
            get { return _activity.State != TypeDataActivityState.Finished && _activity.State != TypeDataActivityState.AwaitingModeSwitch && _activity.State != TypeDataActivityState.Finished; }
        }

        public bool IsModularBalance
        {
            get { return _activity.IsModularBalance; }
        }

        public string Model
        {
            get { return _activity.Model; }
        }

        public BalanceModel MainModel
        {
            get { return _activity.MainModel; }
        }

        public BalanceModel TerminalModel
        {
            get { return _activity.TerminalModel; }
        }

        public TypeDataSet[] MainTypeDataSets
        {
            get { return _activity.MainTypeDataSets; }
        }

        public TypeDataSet[] TerminalTypeDataSets
        {
            get { return _activity.TerminalTypeDataSets; }
        }

        public virtual bool HasMainTypeDataSets
        {
            get
            {
                // A null array and an empty array both count as having no sets.
                return MainTypeDataSets != null && MainTypeDataSets.Any();
            }
        }

        public virtual bool HasNoMainTypeDataSets
        {
            get
            {
                return !HasMainTypeDataSets;
            }
        }

        public bool HasTerminalTypeDataSets
        {
            get
            {
                // A null array and an empty array both count as having no sets.
                return TerminalTypeDataSets != null && TerminalTypeDataSets.Any();
            }
        }

        public bool HasNoTerminalTypeDataSets
        {
            get
            {
                return !HasTerminalTypeDataSets;
            }
        }

        public Tdnr MainTdnr
        {
            get { return _activity.MainTdnr; }
        }

        public Tdnr TerminalTdnr
        {
            get { return _activity.TerminalTdnr; }
        }

        public TypeDataSet SelectedTypeDataSet
        {
            get { return _activity.SelectedTypeDataSet; }
            set { _activity.SelectedTypeDataSet = value; }
        }

        /// <summary>
        /// Selection is allowed while waiting, after a selection, and after a mismatch or failed
        /// download, so the user can pick another set. It is blocked during the mode switch, the
        /// download and finishing.
        /// </summary>
        public bool CanSelect
        {
            get
            {
                return _activity.State == TypeDataActivityState.AwaitingSelection
                       || _activity.State == TypeDataActivityState.Selected
                       || _activity.State == TypeDataActivityState.ClusterCodeMismatch
                       || _activity.State == TypeDataActivityState.QualityCodeMismatch
                       || _activity.State == TypeDataActivityState.DownloadFailed;
            }
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        /// <summary>
        /// Offered only while the Tdnr part is visible and the media manager reports the document
        /// as available.
        /// </summary>
        public bool HasOpenServiceManual
        {
            get
            {
                return TdnrVisible && _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber");
            }
        }
    }
}
