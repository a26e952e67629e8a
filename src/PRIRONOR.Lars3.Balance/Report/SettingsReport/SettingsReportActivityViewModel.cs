using System;
using System.ComponentModel;
using System.Linq;
using Prism.Commands;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Base view model of the settings reports: the instruction of the step, the proceed command,
    /// which value columns are shown and editable, and the editable parameters (the items of the
    /// report's editable group) with their add and delete commands.
    /// </summary>
    public class SettingsReportActivityViewModel : ValidatableObservableObject, IViewModel
    {
        protected static readonly ILogger Logger = new Logger();

        protected readonly IEventNotifier _eventNotifier;
        protected readonly IMediaManager _mediaManager;

        public SettingsReportActivityViewModel(SettingsReportActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            Activity = activity;
            _mediaManager = mediaManager;
            _eventNotifier = eventNotifier;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            AddParameterCommand = new DelegateCommand(AddParameter, CanAddParameter);
            DeleteParameterCommand = new DelegateCommand<string>(DeleteParameter, CanDeleteParameter);
            ErrorsChanged += ViewModel_ErrorsChanged;
            Activity.PropertyChanged += _activity_PropertyChanged;
            Initialize_EditableItems();
        }

        public string Name => Activity.Name;

        public SettingsReportActivity Activity { get; }

        public SettingsReport Report => Activity.Report;

        public bool HasSettings => Report != null && Report.Groups.Any(g => g.IsVisible);

        public ProjectedObservableCollection<SettingsItemViewModel, SettingsItem> EditableItems { get; protected set; }

        #region Columns

        public virtual bool CanEditAsFound => false;

        public virtual bool CanEditAsLeft => false;

        public virtual bool ShowAsFound => true;

        public virtual bool ShowAsLeft => false;

        public virtual bool CanSwitchReport => false;

        #endregion Columns

        #region Instruction and proceed

        public Instruction AsLeftAsFoundFinalAsLeftInstruction { get; protected set; }

        public virtual Instruction Instruction
        {
            get
            {
                switch (Activity.State)
                {
                    case BalanceSettingsReportState.AwaitingAsFoundFile:
                    case BalanceSettingsReportState.AwaitingAsLeftFile:
                        return new Instruction(Text.BrowseToFolderAndSelectTheFile);
                    case BalanceSettingsReportState.ReportSaved:
                        return new Instruction(Text.ReportSavedInstruction);
                    case BalanceSettingsReportState.ExportingReport:
                        return new Instruction(Text.ExportingReportInstruction);
                    case BalanceSettingsReportState.ExportFailed:
                        return new Instruction(Text.ReportExportFailedInstruction, InstructionCharacter.Alert);
                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.NoRights:
                        return new Instruction(Text.ReportUserRightsError, InstructionCharacter.Alert);
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.DsmDeviceNotFound:
                        return new Instruction(Text.DeviceNotListedInDsm, InstructionCharacter.Alert);
                    case BalanceSettingsReportState.ReadyToFinish:
                    case BalanceSettingsReportState.Finished:
                        return new Instruction(Text.ReportExportedInstruction);
                    default:
                        return new Instruction("");
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public virtual string ProceedLabel
        {
            get
            {
                switch (Activity.State)
                {
                    case BalanceSettingsReportState.AsFoundReportOk:
                        return PRIRONOR.Lars3.Properties.Text.Save;
                    case BalanceSettingsReportState.AsLeftReportOk:
                        return PRIRONOR.Lars3.Properties.Text.GenerateReport;
                    case BalanceSettingsReportState.ReportSaved:
                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.NoRights:
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.DsmDeviceNotFound:
                    case BalanceSettingsReportState.ReadyToFinish:
                    case BalanceSettingsReportState.Finished:
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                    default:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }

        /// <summary>
        /// Saves the as-found report, exports the report once the as-left values are read, and
        /// finishes the activity at the end. async void: failures are logged here.
        /// </summary>
        protected virtual async void Proceed()
        {
            try
            {
                switch (Activity.State)
                {
                    case BalanceSettingsReportState.AsFoundReportOk:
                        Activity.SaveReport();
                        break;
                    case BalanceSettingsReportState.AsLeftReportOk:
                        await Activity.ExportReport(ShowAsFound);
                        break;
                    case BalanceSettingsReportState.ReportSaved:
                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.NoRights:
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.DsmDeviceNotFound:
                    case BalanceSettingsReportState.ReadyToFinish:
                        Activity.Finish();
                        break;
                }
            }
            catch (ConnectionRequiredException)
            {
                _eventNotifier?.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                if (exception is OperationCanceledException) return;
                Logger.Error(exception);
            }
        }

        protected virtual bool CanProceed()
        {
            switch (Activity.State)
            {
                case BalanceSettingsReportState.AsFoundReportOk:
                case BalanceSettingsReportState.AsLeftReportOk:
                    return !HasErrors && (EditableItems == null || !EditableItemsHaveErrors());
                case BalanceSettingsReportState.ReportSaved:
                case BalanceSettingsReportState.UserHasNoRights:
                case BalanceSettingsReportState.NoRights:
                case BalanceSettingsReportState.DeviceNotInDsm:
                case BalanceSettingsReportState.DsmDeviceNotFound:
                case BalanceSettingsReportState.ReadyToFinish:
                    return true;
                default:
                    return false;
            }
        }

        #endregion Instruction and proceed

        #region Editable parameters

        public DelegateCommand AddParameterCommand { get; }

        public DelegateCommand<string> DeleteParameterCommand { get; }

        public bool ShowAddParameter => CanAddParameter();

        protected virtual bool CanAddParameter()
        {
            return false;
        }

        public virtual bool CanDeleteParameter(string id)
        {
            return false;
        }

        /// <summary>
        /// Adds an empty, editable parameter to the report's editable group.
        /// </summary>
        private void AddParameter()
        {
            SettingsGroup group = Report?.Groups.FirstOrDefault(g => g.IsEditable);
            if (group == null)
            {
                return;
            }

            int number = group.Items.Count;
            while (group.Items.Any(item => item.Key == "Parameter" + number))
            {
                number++;
            }

            group.Items.Add(new SettingsItem { Key = "Parameter" + number, Label = "", IsEditable = true });
            RefreshParameterCommands();
        }

        private void DeleteParameter(string id)
        {
            SettingsGroup group = Report?.Groups.FirstOrDefault(g => g.IsEditable);
            SettingsItem item = group?.Items.FirstOrDefault(i => i.Key == id);
            if (item != null)
            {
                group.Items.Remove(item);
            }

            RefreshParameterCommands();
        }

        private void RefreshParameterCommands()
        {
            AddParameterCommand.RaiseCanExecuteChanged();
            DeleteParameterCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowAddParameter));
        }

        /// <summary>
        /// Shows the items of the report's editable group.
        /// </summary>
        protected virtual void Initialize_EditableItems()
        {
            SettingsGroup group = Report?.Groups.FirstOrDefault(g => g.IsEditable);
            EditableItems = group == null ? null : new ProjectedObservableCollection<SettingsItemViewModel, SettingsItem>(group.Items, ItemFactory);
            RaisePropertyChanged(nameof(EditableItems));
        }

        /// <summary>
        /// Whether an editable parameter's as-left value has an error.
        /// </summary>
        protected virtual bool EditableItemsHaveErrors()
        {
            return EditableItems != null && EditableItems.Any(item => item.GetErrors(nameof(SettingsItemViewModel.Value)) != null);
        }

        protected SettingsItemViewModel ItemFactory(object item)
        {
            var viewModel = new SettingsItemViewModel((SettingsItem)item, this);
            viewModel.ErrorsChanged += ViewModel_ErrorsChanged;
            return viewModel;
        }

        #endregion Editable parameters

        protected virtual void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SettingsReportActivity.State):
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(CanEditAsFound));
                    RaisePropertyChanged(nameof(CanEditAsLeft));
                    RaisePropertyChanged(nameof(ShowAsFound));
                    RaisePropertyChanged(nameof(ShowAsLeft));
                    RaisePropertyChanged(nameof(CanSwitchReport));
                    ProceedCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(SettingsReportActivity.Report):
                    Initialize_EditableItems();
                    RaisePropertyChanged(nameof(Report));
                    RaisePropertyChanged(nameof(HasSettings));
                    break;
            }
        }
    }
}
