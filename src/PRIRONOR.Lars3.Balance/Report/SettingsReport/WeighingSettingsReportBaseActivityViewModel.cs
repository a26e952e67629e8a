/*
 * Presents a weighing settings report activity to the view by turning the activity's State and
 * Mode into visibility, editability, button labels and command availability. It listens to the
 * activity's property changes and, by the changed property name, re-raises dependent properties,
 * rebuilds the certificate reference and instrument configuration collections, or asks the
 * activity to switch report when Mode changes. Certificate reference items are wrapped in item
 * view models. Their error changes feed back into CanSwitchReport, and changes on their models are
 * handled here to keep sibling fields filled. Three check-button properties write the activity's
 * Mode, and Proceed saves, exports or finishes the activity depending on State and Mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Prism.Commands;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class WeighingSettingsReportBaseActivityViewModel : SettingsReportActivityViewModel
    {
        /// <summary>
        /// Typed reference to the same activity passed to the base constructor, kept so Mode,
        /// SaveReport, ExportReport and SwitchReport can be reached without casting.
        /// </summary>
        private readonly WeighingSettingsReportBaseActivity _activity;

        /// <summary>
        /// Backing fields of the three report choice buttons; each setter below also writes the
        /// activity's Mode.
        /// </summary>
        private bool isAsFoundButtonChecked;
        private bool isAsFoundAndAsLeftButtonChecked;
        private bool isAsLeftButtonChecked;

        /// <summary>
        /// Read from the activity on each access by casting the base Activity. When the activity
        /// holds no group it is null, which hides the certificate reference section and disables
        /// its add command.
        /// </summary>
        public CertificateReferenceGroup _certificateReferenceGroup
        {
            get { return ((WeighingSettingsReportBaseActivity) Activity).CertificateReferenceData; }
        }

        /// <summary>
        /// Projection of the activity's instrument configuration items into item view models; it is
        /// replaced whenever the activity reports a new InstrumentConfigurationGroup.
        /// </summary>
        public ProjectedObservableCollection<SettingsItemViewModel, SettingsItem> InstrumentConfigurationItems { get; protected set; }

        /// <summary>
        /// As-found values are never editable in this view model, whatever the state.
        /// </summary>
        public override bool CanEditAsFound { get { return false; } }

        /// <summary>
        /// As-left values are editable in the three editing states, EditAsFound included.
        /// </summary>
        public override bool CanEditAsLeft
        {
            get
            {
                return (_activity.State == BalanceSettingsReportState.EditAsFound ||
                        _activity.State == BalanceSettingsReportState.EditFinalAsLeft ||
                        _activity.State == BalanceSettingsReportState.EditAsLeft);
            }
        }

        /// <summary>
        /// As-found columns are shown from EditModeNew through ReadyToFinish in the listed states,
        /// while AwaitingAsFoundFile, Finished and unlisted states hide them. Proceed passes this
        /// same value to ExportReport.
        /// </summary>
        public override bool ShowAsFound
        {
            get
            {
                return (_activity.State == BalanceSettingsReportState.EditModeNew ||
                        _activity.State == BalanceSettingsReportState.ModeResume ||
                        _activity.State == BalanceSettingsReportState.EditAsFound ||
                        _activity.State == BalanceSettingsReportState.AwaitingAsLeftFile ||
                        _activity.State == BalanceSettingsReportState.EditAsLeft ||
                        _activity.State == BalanceSettingsReportState.EditFinalAsLeft ||
                        _activity.State == BalanceSettingsReportState.ReportSaved ||
                        _activity.State == BalanceSettingsReportState.ExportingReport ||
                        _activity.State == BalanceSettingsReportState.ReadyToFinish);
            }
        }

        /// <summary>
        /// As-left columns are shown in fewer states than as-found: EditModeNew, AwaitingAsLeftFile
        /// and ReportSaved show as-found but not as-left.
        /// </summary>
        public override bool ShowAsLeft
        {
            get
            {
                return (_activity.State == BalanceSettingsReportState.ModeResume ||
                        _activity.State == BalanceSettingsReportState.EditAsFound ||
                        _activity.State == BalanceSettingsReportState.EditAsLeft ||
                        _activity.State == BalanceSettingsReportState.EditFinalAsLeft ||
                        _activity.State == BalanceSettingsReportState.ExportingReport ||
                        _activity.State == BalanceSettingsReportState.ReadyToFinish);
            }
        }

        /// <summary>
        /// Switching is allowed only while editing as-found or as-left, and only with no errors on
        /// this view model, its editable items or any certificate reference item.
        /// ViewModel_ErrorsChanged and the Remarks setter re-raise it.
        /// </summary>
        public override bool CanSwitchReport
        {
            get
            {
                if ((Activity.State == BalanceSettingsReportState.EditAsFound ||
                     Activity.State == BalanceSettingsReportState.EditAsLeft) &&
                    !HasErrors && (EditableItems == null || !EditableItemsHaveErrors()) &&
                    !CertificateReferenceHasErrors)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True exactly when the state is EditModeNew.
        /// </summary>
        public bool CanEditAsFoundEnvironment
        {
            get
            {
                return
                    (_activity.State == BalanceSettingsReportState.EditModeNew) && !(_activity.State == BalanceSettingsReportState.ReportSaved) && !(_activity.State == BalanceSettingsReportState.ReadyToFinish);
            }
        }

        /// <summary>
        /// True exactly in EditAsFound, EditAsLeft and EditFinalAsLeft; Activity and _activity are
        /// the same object.
        /// </summary>
        public bool CanEditAsLeftEnvironment
        {
            get
            {
                return
                    (_activity.State == BalanceSettingsReportState.EditAsFound ||
                    Activity.State == BalanceSettingsReportState.EditAsLeft ||
                    _activity.State == BalanceSettingsReportState.EditFinalAsLeft) && !(_activity.State == BalanceSettingsReportState.ReadyToFinish);
            }
        }

        public WeighingSettingsReportBaseActivityViewModel(
            WeighingSettingsReportBaseActivity activity,
            IMediaManager mediaManager,
            IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
            _activity = activity;
            
            AsLeftAsFoundFinalAsLeftInstruction = new Instruction(Text.ChooseWhichInformation);

            // Each command's can-execute check is re-evaluated only when RaiseCanExecuteChanged is
            // called, which the State handler and the add and delete methods do after their
            // changes.
            AddCertificateReferenceCommand = new DelegateCommand(AddCertificateReference, CanAddCertificateReference);
            DeleteCertificateReferenceCommand = new DelegateCommand<string>(DeleteCertificateReference, CanDeleteCertificateReference);

            // Registers Remarks against the activity so the Remarks getter and setter go through
            // that registration.
            RegisterProperty<string>(activity, nameof(Remarks));

            // An activity already in EditFinalAsLeft starts with the combined button checked,
            // whose setter sets Mode to AsFoundAndAsLeft.
            if (Activity.State == BalanceSettingsReportState.EditFinalAsLeft)
            {
                IsAsFoundAndAsLeftButtonChecked = true;
            }
        }

        protected override void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            base.ViewModel_ErrorsChanged(sender, e);
                    // Errors on this view model or on any certificate reference item view model,
                    // subscribed in CertificateReferenceItemFactory, change whether the report can
                    // be switched, so CanSwitchReport is re-raised after the base handling.
                    RaisePropertyChanged(nameof(CanSwitchReport));
        }

        /// <summary>
        /// Called from the property-change handler when the activity reports a Mode change.
        /// </summary>
        private void SwitchReport()
        {
            _activity.SwitchReport();
        }

        /// <summary>
        /// Picks the instruction from State. For EditModeNew and ModeResume the specific text is
        /// used only when Mode matches the state, otherwise the base instruction. The three editing
        /// states share the choose-report text, and the listed waiting, saved, export and closing
        /// states use the base instruction. Any other state, such as Ready or AsLeftFileLoaded,
        /// gets an empty instruction.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (Activity.State)
                {
                    case BalanceSettingsReportState.EditModeNew:

                        if (_activity.Mode != ReportMode.ModeNew)
                            return base.Instruction;
                        return new Instruction(Text.FillEnvironmentSaveSuspendContinue);

                    case BalanceSettingsReportState.ModeResume:
                        if (_activity.Mode != ReportMode.ModeResume)
                        return base.Instruction;
                        return new Instruction(Text.SelectAsFoundonlyAsLeftonlyAsFoundandAsLeft);

                    case BalanceSettingsReportState.EditAsFound:
                    case BalanceSettingsReportState.EditAsLeft:

                    case BalanceSettingsReportState.EditFinalAsLeft:
                        return new Instruction(Text.SelectAsFoundonlyAsLeftonlyAsFoundandAsLeft);


                    case BalanceSettingsReportState.AwaitingAsFoundFile:
                    case BalanceSettingsReportState.AwaitingAsLeftFile:
                    case BalanceSettingsReportState.ReportSaved:
                    case BalanceSettingsReportState.ExportingReport:
                    case BalanceSettingsReportState.ExportFailed:
                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.ReadyToFinish:
                    case BalanceSettingsReportState.Finished:
                        return base.Instruction;
                    default:
                        return new Instruction("");
                }
            }
        }

        /// <summary>
        /// Each write re-raises CanSwitchReport and re-queries ProceedCommand; both read HasErrors.
        /// </summary>
        public string Remarks
        {
            get { return GetProperty<string>(nameof(Remarks)); }
            set
            {
                SetProperty(nameof(Remarks), value);
                RaisePropertyChanged(nameof(Remarks));
                RaisePropertyChanged(nameof(CanSwitchReport));
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The certificate reference projection uses this factory to wrap each model item. The view
        /// model's ErrorsChanged is routed to ViewModel_ErrorsChanged so item errors reach
        /// CanSwitchReport. An item without a certificate type re-queries ProceedCommand, whose
        /// check reads CertificateReferenceHasErrors.
        /// </summary>
        private CertificateReferenceItemViewModel CertificateReferenceItemFactory(object arg)
        {
            var certRefItem = (CertificateReferenceItem)arg;
            var vm = new CertificateReferenceItemViewModel(certRefItem, this);
            vm.ErrorsChanged += ViewModel_ErrorsChanged;

            if (string.IsNullOrEmpty(certRefItem.CertificateType))
            {
                ProceedCommand.RaiseCanExecuteChanged();
            }
            return vm;
        }

        /// <summary>
        /// Dispatches on the name of the activity property that changed, after the base handler has
        /// run.
        /// </summary>
        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base._activity_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "State":

                    switch (Activity.State)
                    {
                        // Editing states unlock certificate reference items and refresh the
                        // editability and visibility properties; EditFinalAsLeft also builds the
                        // editable item collection if none exists yet.
                        case BalanceSettingsReportState.EditAsFound:
                        case BalanceSettingsReportState.EditAsLeft:
                        case BalanceSettingsReportState.EditFinalAsLeft:
                            CertificateReferenceReadOnly(false);
                            RaisePropertyChanged(nameof(IsCertificateReferenceEditable));
                            RaisePropertyChanged(nameof(CertRefGroupItems));
                            RaisePropertyChanged(nameof(IsRemarksEditable));
                            RaisePropertyChanged(nameof(ShowAsFound));
                            RaisePropertyChanged(nameof(ShowAsLeft));
                            RaisePropertyChanged(nameof(CanEditAsFoundEnvironment));

                            if (Activity.State == BalanceSettingsReportState.EditFinalAsLeft)
                            {
                                Initialize_EditableItems();  
                            }
                            break;
                        // Export and finish make no changes in the inner switch; the command
                        // refresh after it still runs.
                        case BalanceSettingsReportState.ExportingReport:
                        case BalanceSettingsReportState.Finished:
                            break;
                        // Every other state, named or not, locks the certificate reference items
                        // and refreshes the choice buttons, environment flags, parameter controls
                        // and the Proceed command and label.
                        case BalanceSettingsReportState.AwaitingAsLeftFile:
                        case BalanceSettingsReportState.AsLeftFileLoaded:
                        case BalanceSettingsReportState.ReportSaved:
                        default:
                            CertificateReferenceReadOnly(true);

                            RaisePropertyChanged(nameof(IsCertificateReferenceEditable));
                            RaisePropertyChanged(nameof(IsRemarksEditable));

                            RaisePropertyChanged(nameof(IsAsFoundButtonEnabled));
                            RaisePropertyChanged(nameof(IsAsLeftButtonEnabled));
                            RaisePropertyChanged(nameof(IsAsFoundAndAsLeftButtonEnabled));
                            RaisePropertyChanged(nameof(CanEditAsFoundEnvironment));
                            RaisePropertyChanged(nameof(CanEditAsLeftEnvironment));

                            RaisePropertyChanged(nameof(ShowAddParameter));
                            AddParameterCommand.RaiseCanExecuteChanged();

                            ProceedCommand.RaiseCanExecuteChanged();
                            RaisePropertyChanged(nameof(ProceedLabel));
                            break;
                    }
                    // Runs for every state, so the add and delete commands and the add button's
                    // visibility always follow the new state.
                    AddCertificateReferenceCommand.RaiseCanExecuteChanged();
                    DeleteCertificateReferenceCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(ShowAddCertificateReference));
                    break;

                case "CertificateReferenceData":
                    // A new certificate reference group rebuilds the item projection, and with it
                    // the item subscriptions, before the dependent properties are raised.
                    InitializeCertRefGroupItems();
                    RaisePropertyChanged(nameof(CertRefGroupItems));
                    RaisePropertyChanged(nameof(ShowCertificateReference));
                    RaisePropertyChanged(nameof(ShowAddCertificateReference));
                    break;

                case "InstrumentConfigurationGroup":
                    // The collection is replaced, not updated, so a change notification is
                    // raised for InstrumentConfigurationItems here.
                    InstrumentConfigurationItems = new ProjectedObservableCollection<SettingsItemViewModel, SettingsItem>(
                                                  _activity.InstrumentConfigurationGroup.Items, ItemFactory);
                    RaisePropertyChanged(nameof(InstrumentConfigurationItems));
                    break;
                // A Mode change, such as one written by the report choice button setters, asks the
                // activity to switch report.
                case "Mode":
                    SwitchReport();
                    break;

                case "Report":
                    break;
            }
        }

        /// <summary>
        /// Builds EditableItems from the first report group marked editable, but only when no
        /// collection exists yet, so an existing projection is kept. A null Report clears it, and
        /// with no editable group it stays as it was. The change is raised in every case.
        /// </summary>
        protected  override void Initialize_EditableItems()
        {
            if (Report != null)
            {
                var group = Report.Groups.FirstOrDefault(g => g.IsEditable);
                if (group != null && EditableItems == null)
                {
                    EditableItems = new ProjectedObservableCollection<SettingsItemViewModel, SettingsItem>(group.Items,
                        ItemFactory);
                }
            }
            else
            {
                EditableItems = null;
            }
            RaisePropertyChanged(nameof(EditableItems));
        }
        
        /// <summary>
        /// Adds to the base check. When the base finds no error, an editable item that has errors
        /// and returns a non-null error set for ValueAsFound makes the result true. EditableItems
        /// is read without a null check, and callers test it for null first.
        /// </summary>
        protected override bool EditableItemsHaveErrors()
        {
            var hasErrors = base.EditableItemsHaveErrors();

            if (hasErrors == false)
            {
                var item = EditableItems.FirstOrDefault(i => i.HasErrors && i.GetErrors("ValueAsFound") != null);

                if (item != null)
                {
                    // Only an as-found error on any item counts here, so items whose errors are
                    // all on other properties leave the result false.
                    hasErrors = item.GetErrors("ValueAsFound") != null;
                }
            }
            return hasErrors;
        }

        /// <summary>
        /// Parameters can be added only in editing states, and only while the editable group has
        /// fewer than 10 items without value options; items with a non-empty ValueOptions list are
        /// not counted. For example, 12 items of which 3 have options gives 9, so adding is
        /// allowed, while 13 items with 3 options gives 10, so it is not.
        /// </summary>
        protected override bool CanAddParameter()
        {
            switch (_activity.State)
            {
                case BalanceSettingsReportState.EditAsFound:
                case BalanceSettingsReportState.EditAsLeft:
                case BalanceSettingsReportState.EditFinalAsLeft:
                case BalanceSettingsReportState.EditModeNew:
                {
                    var editableGroup = Report.Groups.FirstOrDefault(g => g.IsEditable);
                    if (editableGroup != null)
                    {
                        var valueOptionsCount =
                            editableGroup.Items.Count(item => item.ValueOptions != null  && item.ValueOptions.Any());
                        
                        return (editableGroup.Items.Count - valueOptionsCount) < 10;
                    }
                    return false;

                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// In EditAsFound, EditAsLeft and EditModeNew any parameter may be deleted. In
        /// EditFinalAsLeft only a parameter without an as-found value may be, so recorded as-found
        /// values stay. If EditableItems is null or the id matches no item or several, Single
        /// throws and the catch returns false.
        /// </summary>
        public override bool CanDeleteParameter(string id)
        {
            switch (_activity.State)
            {
                case BalanceSettingsReportState.EditAsFound:
                case BalanceSettingsReportState.EditAsLeft:
                case BalanceSettingsReportState.EditModeNew:
                    return true;
                case BalanceSettingsReportState.EditFinalAsLeft:
                    try
                    {
                        return EditableItems.Single(i => i.Id == id).ValueAsFound == null;
                    }
                    catch(Exception)
                    {
                        return false;
                    }                    
                default:
                    return false;
            }
        }

        /// <summary>
        /// In the editing, saved and closing states, one report choice button must be checked
        /// unless Mode is ModeNew or SaveDone. After that there must be no errors on the view
        /// model, the editable items or the certificate references. Other states use the base rule.
        /// </summary>
        protected override bool CanProceed()
        {
            switch(Activity.State)
            {
                case BalanceSettingsReportState.EditAsFound:
                case BalanceSettingsReportState.EditAsLeft:
                case BalanceSettingsReportState.ReportSaved:
                case BalanceSettingsReportState.EditFinalAsLeft:
                case BalanceSettingsReportState.ReadyToFinish:
                case BalanceSettingsReportState.EditModeNew:
                    if ((!IsAsFoundButtonChecked && !IsAsFoundAndAsLeftButtonChecked && !IsAsLeftButtonChecked) &&
                        _activity.Mode != ReportMode.ModeNew && _activity.Mode != ReportMode.SaveDone)
                    {
                        return false;
                    }
                    if (!HasErrors && (EditableItems == null || !EditableItemsHaveErrors()) &&
                        !CertificateReferenceHasErrors)
                    {
                        return true;
                    }
                    return false;

                default:
                    return base.CanProceed();
            }
        }

        /// <summary>
        /// Maps State to the Proceed button text: Save in the waiting states and EditModeNew,
        /// GenerateReport in Ready and the editing states, Suspend in ReportSaved, Finish in the
        /// closing states, and Next for any other state.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {   
                switch (_activity.State)
                {
                    case BalanceSettingsReportState.AwaitingAsFoundFile:
                    case BalanceSettingsReportState.AwaitingAsLeftFile:
                    case BalanceSettingsReportState.EditModeNew:
                        return PRIRONOR.Lars3.Properties.Text.Save;

                    case BalanceSettingsReportState.Ready:
                    case BalanceSettingsReportState.EditAsFound:
                    case BalanceSettingsReportState.EditAsLeft:
                    case BalanceSettingsReportState.EditFinalAsLeft:
                        return PRIRONOR.Lars3.Properties.Text.GenerateReport;

                    case BalanceSettingsReportState.ReportSaved:
                        return PRIRONOR.Lars3.Properties.Text.Suspend;

                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.ReadyToFinish:
                    case BalanceSettingsReportState.Finished:
                        return PRIRONOR.Lars3.Properties.Text.Finish;

                    default:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }

        /// <summary>
        /// Acts on State. EditModeNew saves, and the closing states finish. Editing states save in
        /// ModeNew or export in AsFound, AsLeft, AsFoundAndAsLeft and SaveDone, passing
        /// ShowAsFound, and any other Mode does nothing. Being async void, it handles its own
        /// exceptions: ConnectionRequiredException publishes a ConnectionRequiredEvent and
        /// cancellation is ignored. Anything else, including the ArgumentOutOfRangeException for an
        /// unlisted state, is logged.
        /// </summary>
        protected override async void Proceed()
        {
            try
            {
                switch (_activity.State)
                {
                    case BalanceSettingsReportState.EditModeNew:
                        _activity.SaveReport();
                        break;
                    case BalanceSettingsReportState.EditAsFound:
                    case BalanceSettingsReportState.EditAsLeft:
                    case BalanceSettingsReportState.EditFinalAsLeft:
                        switch(_activity.Mode)
                        {
                            case ReportMode.ModeNew:
                                _activity.SaveReport();
                                break;
                            case ReportMode.AsFound:
                            case ReportMode.AsLeft:
                            case ReportMode.AsFoundAndAsLeft:
                            case ReportMode.SaveDone:
                                // Awaited inside the try, so an exception from the export also
                                // reaches the catch blocks below.
                                await _activity.ExportReport(ShowAsFound);
                                break;
                        }
                        break;

                    case BalanceSettingsReportState.ReportSaved:
                    case BalanceSettingsReportState.UserHasNoRights:
                    case BalanceSettingsReportState.DeviceNotInDsm:
                    case BalanceSettingsReportState.ReadyToFinish:
                        _activity.Finish();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (ConnectionRequiredException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                // Cancellation ends the method quietly, without a log entry.
                if (exception is OperationCanceledException) return;
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Certificate reference items wrapped by CertificateReferenceItemFactory; null when the
        /// activity has no certificate reference group.
        /// </summary>
        public ProjectedObservableCollection<
            CertificateReferenceItemViewModel, CertificateReferenceItem>
            CertRefGroupItems { get; private set; }

        /// <summary>
        /// Subscribes to each model item's PropertyChanged before building the projection, so
        /// sibling fields are kept filled; items added later are subscribed in
        /// AddCertificateReference. When the activity is awaiting the as-left file, the new items
        /// are made read-only at once.
        /// </summary>
        protected void InitializeCertRefGroupItems()
        {
            if (_certificateReferenceGroup == null)
            {
                CertRefGroupItems = null;
                return;
            }

            foreach(var certRefItem in _certificateReferenceGroup.Items)
            {
                certRefItem.PropertyChanged += _certificateReferenceItem_PropertyChanged;
            }

            CertRefGroupItems = new ProjectedObservableCollection<CertificateReferenceItemViewModel, CertificateReferenceItem>
                (_certificateReferenceGroup.Items, CertificateReferenceItemFactory);

            if (Activity.State == BalanceSettingsReportState.AwaitingAsLeftFile)
            {
                CertificateReferenceReadOnly(true);
            }
        }

        public DelegateCommand AddCertificateReferenceCommand { get; }

        public DelegateCommand<string> DeleteCertificateReferenceCommand { get; }

        /// <summary>
        /// Shown only when the activity has a certificate reference group and the base reports
        /// settings.
        /// </summary>
        public virtual bool ShowCertificateReference
        {
            get { return _certificateReferenceGroup != null && HasSettings; }
        }

        /// <summary>
        /// Combines the add rule with the section's visibility, so the add button never shows for a
        /// hidden section.
        /// </summary>
        public virtual bool ShowAddCertificateReference
        {
            get { return CanAddCertificateReference() && ShowCertificateReference; }
        }

        /// <summary>
        /// True when any wrapped certificate reference item has errors; false when the projection
        /// is null or empty.
        /// </summary>
        public bool CertificateReferenceHasErrors
        {
            get
            {
                if (CertRefGroupItems != null)
                    if (CertRefGroupItems.Any(item => item.HasErrors)) return true;
                return false;
            }
        }

        /// <summary>
        /// Matches the states in which the State handler unlocks the items.
        /// </summary>
        public virtual bool IsCertificateReferenceEditable
        {
            get
            {
                return _activity.State == BalanceSettingsReportState.EditAsFound ||
                    _activity.State == BalanceSettingsReportState.EditAsLeft ||
                    _activity.State == BalanceSettingsReportState.EditFinalAsLeft;
            }
        }

        /// <summary>
        /// Remarks stay editable in every state except ReportSaved and ReadyToFinish.
        /// </summary>
        public virtual bool IsRemarksEditable
        {
            get { return Activity.State != BalanceSettingsReportState.ReportSaved && Activity.State != BalanceSettingsReportState.ReadyToFinish; }
        }

        /// <summary>
        /// Adds an item through the group and subscribes to it here, since
        /// InitializeCertRefGroupItems only subscribed the items present then. The add command is
        /// re-queried because the five-item limit may now be reached.
        /// </summary>
        private void AddCertificateReference()
        {
            var newItem = _certificateReferenceGroup.AddItem_Get();
            newItem.PropertyChanged += _certificateReferenceItem_PropertyChanged;
            AddCertificateReferenceCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowAddCertificateReference));
        }

        /// <summary>
        /// Adding needs a report choice Mode (AsFound, AsFoundAndAsLeft or AsLeft), a state other
        /// than ReadyToFinish or Finished, an existing group, and fewer than 5 items. With 4 items
        /// it returns true, and with 5 it returns false.
        /// </summary>
        protected bool CanAddCertificateReference()
        {
            switch (_activity.Mode)
            {
                case ReportMode.AsFound:
                case ReportMode.AsFoundAndAsLeft:
                case ReportMode.AsLeft:
                    if (_activity.State == BalanceSettingsReportState.ReadyToFinish || _activity.State == BalanceSettingsReportState.Finished) return false;
                    if (_certificateReferenceGroup == null)
                        return false;
                    return _certificateReferenceGroup.Items.Count < 5;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the read-only flag on every wrapped item; does nothing before the projection
        /// exists.
        /// </summary>
        protected void CertificateReferenceReadOnly(bool itemReadonly)
        {
            if (CertRefGroupItems == null) return;

            foreach(var item in CertRefGroupItems)
            {
                item.IsItemReadonly = itemReadonly;
            }
        }

        /// <summary>
        /// Finds the item view model by id, unsubscribes its model item and removes that item from
        /// the group's collection; Single throws if no item or several carry the id. Proceed and
        /// the add command are re-queried, since both depend on the items.
        /// </summary>
        private void DeleteCertificateReference(string id)
        {
            ObservableCollection<CertificateReferenceItem> items = _certificateReferenceGroup.Items;
            if (items != null)
            {
                CertificateReferenceItem itemToRemove =
                    CertRefGroupItems.Single(i => i.Id == id).SettingsItem;

                itemToRemove.PropertyChanged -= _certificateReferenceItem_PropertyChanged;
                items.Remove(itemToRemove);
            }
            ProceedCommand.RaiseCanExecuteChanged();
            AddCertificateReferenceCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowAddCertificateReference));
        }

        /// <summary>
        /// Deletion needs editable certificate references and more than one item, so the last item
        /// cannot be deleted through this command.
        /// </summary>
        private bool CanDeleteCertificateReference(string id)
        {
            if(IsCertificateReferenceEditable == false) return false;
            return (_certificateReferenceGroup.Items.Count > 1);
        }

        /// <summary>
        /// Handles changes on a model item. When one of CertificateType, CertificateId and
        /// ProfileUsed changes, each of the other two that is null or empty is written as an empty
        /// string through the item's view model. For example, entering a certificate id on an item
        /// with no type or profile sets both CertificateType and ProfileUsed on the view model to
        /// an empty string.
        /// </summary>
        private void _certificateReferenceItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var certRefItem = ((CertificateReferenceItem)sender);
            CertificateReferenceItemViewModel vm =
                CertRefGroupItems.Single(i => i.SettingsItem == sender);

            switch(e.PropertyName)
            {
                case "CertificateType":
                    if (string.IsNullOrEmpty(certRefItem.CertificateId))
                    {
                        vm.CertificateId = "";
                    }
                    if (string.IsNullOrEmpty(certRefItem.ProfileUsed))
                    {
                        vm.ProfileUsed = "";
                    }
                    break;
                case "CertificateId":
                    if (string.IsNullOrEmpty(certRefItem.CertificateType))
                    {
                        vm.CertificateType = "";
                    }
                    if (string.IsNullOrEmpty(certRefItem.ProfileUsed))
                    {
                        vm.ProfileUsed = "";
                    }
                    break;
                case "ProfileUsed":
                    if (string.IsNullOrEmpty(certRefItem.CertificateType))
                    {
                        vm.CertificateType = "";
                    }
                    if (string.IsNullOrEmpty(certRefItem.CertificateId))
                    {
                        vm.CertificateId = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// The three choice buttons share one rule: Mode is not its default value and is neither
        /// ModeNew nor SaveDone, and the state is not ReadyToFinish.
        /// </summary>
        public bool IsAsFoundButtonEnabled
        {
            get
            {
                return _activity.Mode != default(ReportMode) && _activity.Mode != ReportMode.ModeNew &&
                       _activity.Mode != ReportMode.SaveDone && _activity.State != BalanceSettingsReportState.ReadyToFinish;
            }
        }

        public bool IsAsFoundAndAsLeftButtonEnabled
        {
            get
            {
                return _activity.Mode != default(ReportMode) && _activity.Mode != ReportMode.ModeNew &&
                       _activity.Mode != ReportMode.SaveDone && _activity.State != BalanceSettingsReportState.ReadyToFinish;
            }
        }

        public bool IsAsLeftButtonEnabled
        {
            get
            {
                return _activity.Mode != default(ReportMode) && _activity.Mode != ReportMode.ModeNew &&
                       _activity.Mode != ReportMode.SaveDone && _activity.State != BalanceSettingsReportState.ReadyToFinish;
            }
        }

        /// <summary>
        /// Checking a button sets Mode to its report choice, even if it was already checked.
        /// Unchecking sets Mode to ModeResume only when the other two are also unchecked. The
        /// setters do not clear each other, so with two checked, unchecking one leaves Mode
        /// unchanged.
        /// </summary>
        public bool IsAsFoundButtonChecked
        {
            get { return isAsFoundButtonChecked; }
            set
            {
                // The change is raised only on an actual change, but the Mode logic below always
                // runs.
                if (isAsFoundButtonChecked != value)
                {
                    isAsFoundButtonChecked = value;
                    RaisePropertyChanged(nameof(IsAsFoundButtonChecked));
                }

                if (isAsFoundButtonChecked)
                {
                    _activity.Mode = ReportMode.AsFound;
                    return;
                }
                if (!IsAsFoundAndAsLeftButtonChecked && !IsAsLeftButtonChecked)
                {
                    _activity.Mode = ReportMode.ModeResume;
                }
            }
        }

        /// <summary>
        /// Same pattern as IsAsFoundButtonChecked, for AsFoundAndAsLeft; the constructor sets it
        /// for an activity in EditFinalAsLeft.
        /// </summary>
        public bool IsAsFoundAndAsLeftButtonChecked
        {
            get { return isAsFoundAndAsLeftButtonChecked; }
            set
            {
                if (isAsFoundAndAsLeftButtonChecked != value)
                {
                    isAsFoundAndAsLeftButtonChecked = value;
                    RaisePropertyChanged(nameof(IsAsFoundAndAsLeftButtonChecked));
                }

                if (isAsFoundAndAsLeftButtonChecked)
                {
                    _activity.Mode = ReportMode.AsFoundAndAsLeft;
                    return;
                }
                if (!IsAsFoundButtonChecked && !IsAsLeftButtonChecked)
                {
                    _activity.Mode = ReportMode.ModeResume;
                }
            }
        }

        /// <summary>
        /// Same pattern as IsAsFoundButtonChecked, for AsLeft.
        /// </summary>
        public bool IsAsLeftButtonChecked
        {
            get { return isAsLeftButtonChecked; }
            set
            {
                if (isAsLeftButtonChecked != value)
                {
                    isAsLeftButtonChecked = value;
                    RaisePropertyChanged(nameof(IsAsLeftButtonChecked));
                }

                if (isAsLeftButtonChecked)
                {
                    _activity.Mode = ReportMode.AsLeft;
                    return;
                }
                if (!IsAsFoundAndAsLeftButtonChecked && !IsAsFoundButtonChecked)
                {
                    _activity.Mode = ReportMode.ModeResume;
                }
            }
        }
    }
}
