/*
 * Acts as the main-window view model: it turns core connection states and executor state into
 * bindable status text, builds the menu of activities, executables and tools from device
 * information, filters that menu by search text, and starts items through the executor or the
 * core. The constructor wires everything up. Notifier events, executor PropertyChanged and core
 * CoreStateChanged feed handlers that raise change notifications and Prism interaction requests,
 * which the view shows as dialogs. Long-running executor and core calls are stored in CurrentTask,
 * which rejects a new task while the previous one is still running. Closing the window is first
 * cancelled, then cancellation, disconnect interaction and core shutdown run before the
 * application exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Prism;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Core.DeviceInfo;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Shell.Properties;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Derives from ObservableObject and raises change notifications by property name string, so a
    /// renamed property also needs its notification string renamed.
    /// </summary>
    internal class ShellViewModel : ObservableObject
    {
        /// <summary>
        /// A single static logger is shared by every instance; all handlers below report failures
        /// through it rather than rethrowing.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        /// <summary>
        /// Starts empty so the first non-empty SearchText counts as a change and fills the results.
        /// </summary>
        private string _searchText = "";
        private IEnumerable<IMenuGroupViewModel> _groups;
        private IMenuItemViewModel _selectedSearchResult;

        private readonly ICoreManager _core;
        private readonly IDsmService _dsmService;
        private readonly IExecutor _executor;
        private readonly ViewModelLocator _viewModelLocator;
        private readonly IDriverManager _driverManager;
        /// <summary>
        /// Backing store for the search results; the view only sees it through the sorted
        /// SearchResults view, and UpdateSearchResults edits it in place.
        /// </summary>
        private readonly ObservableCollection<IMenuItemViewModel> _searchResults = new ObservableCollection<IMenuItemViewModel>();
        private IViewModel _currentActivityViewModel;

        private Task _currentTask;
        /// <summary>
        /// Starts Locked, so IsIdle is false until the core reaches Ready or a Disconnect finishes
        /// and sets Idle.
        /// </summary>
        private ShellViewState _state = ShellViewState.Locked;
        /// <summary>
        /// Holds a localization key such as "Base:CoreStateReady", not display text; the
        /// ConnectionStatus getter translates it on every read.
        /// </summary>
        private string _connectionStatusKey;
        private string _deviceStateInfo;

        /// <summary>
        /// Serializes executor and core operations: assigning while the stored task is not
        /// completed throws InvalidOperationException with localized text, while a null or
        /// completed task lets the new one in. For example, pressing Back twice quickly makes the
        /// second assignment throw, and the exception lands in Back's catch and is logged. The new
        /// task has already been created by the caller before the setter rejects it.
        /// </summary>
        private Task CurrentTask
        {
            get { return _currentTask; }
            set
            {
                if (_currentTask != null && !_currentTask.IsCompleted)
                    throw new InvalidOperationException(LarsText.ThePreviousTaskHasNotCompletedYet);
                _currentTask = value;
            }
        }

        #region Initialization and Properties

        /// <summary>
        /// Builds the search view, subscribes to notifier events, creates the interaction requests
        /// and commands, and only then attaches to the executor and core events, so the handlers
        /// find every request and command already in place.
        /// </summary>
        public ShellViewModel(string title, ICoreManager core, IDsmService dsmService, IExecutor executor, ViewModelLocator viewModelLocator, IEventNotifier eventNotifier, IDriverManager driverManager)
        {
            ApplicationTitle = title;
            _core = core;
            _dsmService = dsmService;
            _executor = executor;
            _viewModelLocator = viewModelLocator;
            _driverManager = driverManager;

            // Wrapping the observable collection in a ListCollectionView keeps the displayed
            // results sorted by DisplayName ascending while _searchResults itself stays in
            // insertion order.
            SearchResults = new ListCollectionView(_searchResults);
            SearchResults.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));

            // Each handler receives the base IEvent and converts it to its concrete type itself.
            eventNotifier.Subscribe<ConnectionRequiredEvent>(PromptForReconnect);
            eventNotifier.Subscribe<ErrorEvent>(NotifyError);
            eventNotifier.Subscribe<MissingDriverEvent>(PromptForDriverInstallation);
            eventNotifier.Subscribe<DeviceStateInfoEvent>(UpdateDeviceStateInfo);
            eventNotifier.Subscribe<CancelActivityEvent>(DoCancelFromEvent);

            NotificationRequest = new InteractionRequest<INotification>();
            ConnectionRequest = new InteractionRequest<ConnectionRequestViewModel>();
            IdentificationRequest = new InteractionRequest<IdentificationRequestViewModel>();
            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
            UserInteractionRequest = new InteractionRequest<IConfirmation>();
            SettingsRequest = new InteractionRequest<SettingsViewModel>();
            // DisconnectCommand is enabled only through CanCloseDevice, and it is re-queried on
            // each core state change in CoreCoreStateChangedInternal.
            DisconnectCommand = new DelegateCommand(Disconnect, () => CanCloseDevice);
            // No CanExecute is given here; StartItem itself returns early when the executor is not
            // idle.
            StartItemCommand = new DelegateCommand<IMenuItemViewModel>(StartItem);
            // Back and Cancel are re-evaluated when the executor reports CanBack or CanCancel
            // changes through ExecutorPropertyChanged.
            BackCommand = new DelegateCommand(Back, CanBack);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            UserSettingsCommand = new DelegateCommand(OpenUserSettings);

            _executor.PropertyChanged += ExecutorPropertyChanged;
            _core.CoreStateChanged += CoreCoreStateChanged;
        }

        /// <summary>
        /// The "as" cast yields null for any other event type, which clears DeviceStateInfo and
        /// turns HasDeviceStateInfo false.
        /// </summary>
        private void UpdateDeviceStateInfo(IEvent e)
        {
            var updateEvent = e as DeviceStateInfoEvent;
            
            DeviceStateInfo = updateEvent?.DeviceState;
        }

        /// <summary>
        /// Ignores the event's contents and cancels with Exit mode without the unsaved-data
        /// confirmation that Cancel asks for; the returned task is neither awaited nor stored in
        /// CurrentTask.
        /// </summary>
        private void DoCancelFromEvent(IEvent e)
        {
            _executor.CancelAsync(CancelationMode.Exit);
        }

        /// <summary>
        /// Prompts only when the core is not Connected. IsCanceled is read right after Raise
        /// returns and copied onto the event, so the publisher can see whether the prompt was
        /// cancelled.
        /// </summary>
        private void PromptForReconnect(IEvent e)
        {
            try
            {
                if (_core.CoreState != CoreState.Connected)
                {
                    var viewModel = new ConnectionRequestViewModel(_core);
                    ConnectionRequest.Raise(viewModel);
                    e.IsCanceled = viewModel.IsCanceled;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Shows a notify-only dialog; when the event carries no related exception, the dialog has
        /// a title and OK button but no content.
        /// </summary>
        private void NotifyError(IEvent e)
        {
            try
            {
                var errorEvent = e as ErrorEvent;
                var message = new Confirmation(Confirmation.ConfirmationMode.Notify)
                              {
                                  Title = LarsText.ExecutableStartErrorTitle,
                                  AcceptLabel = Text.Ok
                              };
                if (errorEvent != null && errorEvent.RelatedException != null)
                {
                    message.Content = string.Format(errorEvent.RelatedException.Message);
                }
                NotificationRequest.Raise(message);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Looks up the driver by the event's type, shows the failure text and the driver
        /// description, and runs the installer only if the user confirms. Any exception, such as a
        /// failed process start, is logged and not rethrown.
        /// </summary>
        private void PromptForDriverInstallation(IEvent e)
        {
            try
            {
                // This is a direct cast, so an event of another type throws InvalidCastException,
                // which the catch below logs.
                var missingDriverEvent = (MissingDriverEvent)e;
                var message = new Confirmation(Confirmation.ConfirmationMode.Confirm)
                              {
                                  Title = LarsText.SoftwareInstallationRequired
                              };

                if (missingDriverEvent != null)
                {
                    // Non-empty values from the event are written onto the driver object returned
                    // by the manager, so they override its description and installer path for this
                    // prompt.
                    var driver = _driverManager.GetDriver(missingDriverEvent.Type);

                    if (!string.IsNullOrEmpty(missingDriverEvent.Description))
                        driver.Description = missingDriverEvent.Description;

                    if (!string.IsNullOrEmpty(missingDriverEvent.InstallerPath))
                        driver.InstallerPath = missingDriverEvent.InstallerPath;

                    // The content reads as the connection failure text, a blank line, then the
                    // driver description.
                    message.Content = LarsText.ConnectionAttemptFailed + "\n\n";
                    message.Content = message.Content + driver.Description;

                    NotificationRequest.Raise(message);

                    // Confirm mode makes the dialog offer accept or decline; only an accepted
                    // dialog leads to the installer start.
                    if (message.Confirmed)
                    {
                        using (var installationFile = new Process())
                        {
                            installationFile.StartInfo.FileName = driver.InstallerPath;
                            installationFile.Start();

                            // WaitForExit blocks this handler, and so the thread that raised the
                            // event, until the installer process ends; the using block then
                            // disposes the Process object.
                            installationFile.WaitForExit();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
        /// <summary>
        /// Locks the shell first so the UI is not idle during the disconnect. The order is: confirm
        /// if there is unsaved data, cancel the running executable, run the device's Disconnecting
        /// interaction, then unload the device. If the user declines, nothing is cancelled, but the
        /// finally block still returns the shell to Idle.
        /// </summary>
        private async void Disconnect()
        {
            try
            {
                ShellViewState = ShellViewState.Locked;
                if (ConfirmExecutableCancelIfRequired(Text.DisconnectConfirmationTitle, Text.DisconnectConfirmationMessage))
                {
                    // Cancellation must complete before the interaction and unload run; each step
                    // goes through CurrentTask, so an overlapping operation makes the setter throw
                    // into the outer catch.
                    CurrentTask = _executor.CancelAsync(CancelationMode.Exit);
                    await CurrentTask;

                    // The inner try lets a failing Disconnecting interaction be logged while the
                    // device unload still proceeds.
                    try
                    {
                        await ConfirmAndExecuteInteraction(InteractionTrigger.Disconnecting);
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("An exception was thrown during disconnect preparation.", exception);
                    }

                    // Passing CancellationToken.None means this unload cannot be cancelled from
                    // the shell once started.
                    CurrentTask = _core.UnloadDeviceAsync(CancellationToken.None);
                    await CurrentTask;
                }
            }
            catch (Exception exception)
            {
                // Failures of the disconnect sequence are logged at Debug level, unlike the other
                // handlers, which use Error.
                Logger.Debug("An exception was thrown during disconnect.", exception);
            }
            finally
            {
                // Runs on every path, including a declined confirmation or a failed unload, so the
                // shell never stays Locked after a disconnect attempt.
                ShellViewState = ShellViewState.Idle;
            }
        }

        /// <summary>
        /// Disconnecting is allowed only in the Connected and Disconnected core states;
        /// transitional states such as Connecting keep the command disabled.
        /// </summary>
        public bool CanCloseDevice
        {
            get
            {
                return _core.CoreState == CoreState.Connected ||
                       _core.CoreState == CoreState.Disconnected;
            }
        }

        /// <summary>
        /// Setter compares keys, not translated text, so notifications fire only when the key
        /// changes; the getter translates on each read, and before the first state change the key
        /// is null.
        /// </summary>
        public string ConnectionStatus
        {
            get { return LocalizationManager.Translate(_connectionStatusKey); }
            private set
            {
                if (value != _connectionStatusKey)
                {
                    _connectionStatusKey = value;
                    RaisePropertyChanged("ConnectionStatus");
                }
            }
        }

        /// <summary>
        /// Raises HasDeviceStateInfo together with DeviceStateInfo because that property is derived
        /// from this one and has no notification of its own.
        /// </summary>
        public string DeviceStateInfo
        {
            get { return _deviceStateInfo; }
            private set
            {
                if (value != _deviceStateInfo)
                {
                    _deviceStateInfo = value;
                    RaisePropertyChanged("DeviceStateInfo");
                    RaisePropertyChanged("HasDeviceStateInfo");
                }
            }
        }

        /// <summary>
        /// Only null counts as no information; an empty string still reports true.
        /// </summary>
        public bool HasDeviceStateInfo
        {
            get { return DeviceStateInfo != null; }
        }

        public string ApplicationTitle { get; private set; }

        /// <summary>
        /// The view reacts to each InteractionRequest; every Raise below passes a context object,
        /// such as a Confirmation, and code that reads Confirmed afterwards uses whatever the
        /// dialog left on it.
        /// </summary>
        public InteractionRequest<INotification> NotificationRequest { get; private set; }

        public InteractionRequest<ConnectionRequestViewModel> ConnectionRequest { get; private set; }

        public InteractionRequest<IdentificationRequestViewModel> IdentificationRequest { get; private set; }

        public InteractionRequest<IConfirmation> UserInteractionRequest { get; private set; }

        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; private set; }

        public InteractionRequest<SettingsViewModel> SettingsRequest { get; private set; }

        public DelegateCommand DisconnectCommand { get; private set; }

        /// <summary>
        /// Exposed as ICommand because nothing here ever calls RaiseCanExecuteChanged on it.
        /// </summary>
        public ICommand StartItemCommand { get; private set; }

        public DelegateCommand BackCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand UserSettingsCommand { get; private set; }


        #endregion

        #region properties

        /// <summary>
        /// Results are recomputed only when the text actually changes; setting the same text again
        /// does nothing.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (value != _searchText)
                {
                    _searchText = value;
                    RaisePropertyChanged("SearchText");
                    UpdateSearchResults();
                }
            }
        }

        /// <summary>
        /// A sorted view over _searchResults, built once in the constructor.
        /// </summary>
        public ICollectionView SearchResults { get; private set; }

        /// <summary>
        ///     Updates a viewmodel used for displaying the activity matches related to the searchstring.
        /// </summary>
        private void UpdateSearchResults()
        {
            // Empty text or no menu clears all results. Otherwise each menu item is checked with a
            // lower-cased substring match: matching items are added if absent and non-matching
            // ones are removed. For example, "ca" keeps "Calibration" and "Cable test", and typing
            // one more letter to make "cal" removes "Cable test" and leaves "Calibration".
            if (string.IsNullOrEmpty(SearchText) || Groups == null)
            {
                _searchResults.Clear();
                RaisePropertyChanged("HasSearchResults");
                return;
            }

            if (Groups != null)
            {
                foreach (var group in Groups)
                {
                    foreach (var item in group.Items)
                    {
                        if (item.DisplayName.ToLower().Contains(SearchText.ToLower()))
                        {
                            // The Contains check keeps each item instance in the results at most
                            // once across repeated updates.
                            if (!_searchResults.Contains(item))
                            {
                                _searchResults.Add(item);
                            }
                        }
                        else
                        {
                            if (_searchResults.Contains(item))
                            {
                                _searchResults.Remove(item);
                            }
                        }
                    }
                }
            }
            // Raised after every pass because HasSearchResults is computed from _searchResults and
            // has no notification of its own.
            RaisePropertyChanged("HasSearchResults");
        }

        /// <summary>
        /// True when at least one item is in the results; the results are edited only by
        /// UpdateSearchResults.
        /// </summary>
        public bool HasSearchResults
        {
            get {
                return _searchResults.Any();
            }
        }

        /// <summary>
        /// Selecting a result expands its group, starts it through StartItem, and then clears the
        /// stored selection. The SearchText reset at the end runs on every set, which also empties
        /// the results.
        /// </summary>
        public IMenuItemViewModel SelectedSearchResult
        {
            get
            {
                return _selectedSearchResult;
            }
            set
            {
                if (_selectedSearchResult != value)
                {
                    _selectedSearchResult = value;
                    RaisePropertyChanged("SelectedSearchResult");

                    if (_selectedSearchResult != null)
                    {
                        // Expand the group where the activity is situated
                        foreach (var group in _groups)
                        {
                            foreach (var item in group.Items)
                            {
                                if (item == _selectedSearchResult)
                                {
                                    // The loop does not stop at the first match, so every group
                                    // holding this item instance is expanded.
                                    group.IsExpanded = true;
                                }
                            }
                        }

                        // StartItem may decline, for example when the executor is busy or the user
                        // keeps unsaved data, but the selection is still cleared below.
                        StartItem(_selectedSearchResult);

                        // Reset the selected item to avoid starting the activity again if the same item is selected again.
                        _selectedSearchResult = null;
                    }
                }
                // Goes through the SearchText setter, so the results are cleared as well whenever
                // the text was non-empty.
                SearchText = "";
            }
        }


        /// <summary>
        /// Every assignment raises Groups, even for the same reference. The LoadingDevice and
        /// UnloadingDevice states set it to null, so readers of _groups must allow for null.
        /// </summary>
        public IEnumerable<IMenuGroupViewModel> Groups
        {
            get { return _groups; }
            private set
            {
                _groups = value;
                RaisePropertyChanged("Groups");
            }
        }

        //This property indicates whether or not the shell is idle.
        public bool IsIdle
        {
            // Any state other than Idle, including the initial Locked, reports false.
            get { return _state == ShellViewState.Idle; }
        }

        /// <summary>
        /// Also raises IsIdle, because IsIdle is derived from _state.
        /// </summary>
        public ShellViewState ShellViewState
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("ShellViewState");
                    RaisePropertyChanged("IsIdle");
                }
            }
        }

        #endregion

        /// <summary>
        /// Set when the core reaches Ready, from the DSM session; the notification is raised
        /// afterwards in CoreCoreStateChangedInternal, not here.
        /// </summary>
        public IDsmUser User { get; private set; }

        /// <summary>
        /// Reads straight through to the core; its notification is raised on every core state
        /// change because the context can change with it.
        /// </summary>
        public IContext Context
        {
            get
            {
                return _core.Context;
            }
        }

        /// <summary>
        /// Wider than CanCloseDevice: it also counts the Connecting and Disconnecting transitions
        /// as having a device.
        /// </summary>
        public bool IsDeviceAvailable
        {
            get
            {
                return _core.CoreState == CoreState.Connected ||
                       _core.CoreState == CoreState.Disconnected ||
                       _core.CoreState == CoreState.Connecting ||
                       _core.CoreState == CoreState.Disconnecting;
            }
        }

        /// <summary>
        /// Maps the executor state to localized text. Any value outside the four listed states
        /// throws ArgumentOutOfRangeException from this getter, which a binding would hit when
        /// StatusText is notified.
        /// </summary>
        public string StatusText
        {
            get
            {
                switch (_executor.State)
                {
                    case ExecutorState.Switching:
                        return LarsText.ExecutorStateSwitching;

                    case ExecutorState.Idle:
                        return LarsText.ExecutorStateIdle;

                    case ExecutorState.Canceling:
                        return LarsText.ExecutorStateCanceling;

                    case ExecutorState.ShuttingDown:
                        return LarsText.ExecutorStateShuttingDown;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The running tools; the view shows each one's view beside the current activity.
        /// </summary>
        public ObservableCollection<ITool> RunningTools
        {
            // Hands out the core's collection, so tools the core adds or removes show up through
            // that collection's own notifications.
            get { return _core.RunningTools; }
        }

        /// <summary>
        /// Uses reference comparison, so a new view model instance always notifies even if it would
        /// compare equal to the old one.
        /// </summary>
        public IViewModel CurrentActivityViewModel
        {
            get { return _currentActivityViewModel; }
            set
            {
                if (!ReferenceEquals(value, _currentActivityViewModel))
                {
                    _currentActivityViewModel = value;
                    RaisePropertyChanged("CurrentActivityViewModel");
                }
            }
        }

        /// <summary>
        /// For an ActivityExecutable with a non-empty path, prefixes the name of the first group
        /// holding an executing item; for example, group "Diagnostics" and path "Step 2" give
        /// "Diagnostics / Step 2". In every other case the executor's path is returned unchanged,
        /// which may be null or empty.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                if (_executor.CurrentExecutable is ActivityExecutable && !string.IsNullOrEmpty(_executor.CurrentPath))
                {
                    IMenuGroupViewModel group = _groups.FirstOrDefault(g => g.Items.Any(i => i.IsExecuting));
                    if (group != null)
                    {
                        return group.DisplayName + " / " + _executor.CurrentPath;
                    }
                }

                return _executor.CurrentPath;
            }
        }

        /// <summary>
        /// HasNoActivity and HasActivity are always notified together when the executor's
        /// CurrentActivity changes.
        /// </summary>
        public bool HasNoActivity
        {
            get { return _executor.CurrentActivity == null; }
        }

        public bool HasActivity
        {
            get { return _executor.CurrentActivity != null; }
        }

        #region Commands

        /// <summary>
        /// Translates executor property changes into this view model's notifications and command
        /// re-queries; property names not listed are ignored.
        /// </summary>
        private void ExecutorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentActivity":
                    {
                        // The menu is rebuilt before the view model is resolved, so the executing
                        // flags read by UpdateGroups still come from the old menu.
                        if (_executor.CurrentActivity != null)
                        {
                            // ResolveViewModel will set up the ViewModel for the executable
                            UpdateGroups(true);
                            CurrentActivityViewModel = _viewModelLocator.ResolveViewModel(_executor.CurrentActivity); 
                        }  
                        else
                        {
                            CurrentActivityViewModel = null;
                        }

                        RaisePropertyChanged("HasActivity");
                        RaisePropertyChanged("HasNoActivity");
                        // After the activity changes, group expansion is updated to follow
                        // whichever item is now executing.
                        ExpandedOrCollapseGroup();
                        break;
                    }

                // A path change affects the group prefix in CurrentPath and may move the executing
                // item, hence both steps.
                case "CurrentPath":
                    {
                        RaisePropertyChanged("CurrentPath");
                        ExpandedOrCollapseGroup();
                        break;
                    }

                case "State":
                    {
                        RaisePropertyChanged("StatusText");
                        break;
                    }

                
                case "CanBack":
                    {
                        BackCommand.RaiseCanExecuteChanged();
                        break;
                    }

                case "CanCancel":
                    {
                        CancelCommand.RaiseCanExecuteChanged();
                        break;
                    }
            }
        }

        /// <summary>
        /// Walks the groups in order, collapsing each until it finds the first one with an
        /// executing item, expands that one and stops. Groups after it keep their current state.
        /// For example, with A, B, C and B executing: A collapses, B expands, and C is untouched.
        /// If nothing is executing, all groups collapse.
        /// </summary>
        private void ExpandedOrCollapseGroup()
        {
            if (_groups == null)
                return;

            foreach (var group in _groups)
            {
                if (group.Items.Any(activity => activity.IsExecuting))
                {
                    group.IsExpanded = true;
                    return;
                }

                group.IsExpanded = false;
            }
        }

        /// <summary>
        /// Asks about unsaved data in the current activity rather than the whole executable, then
        /// steps back through the executor. Being async void, it must log its own failures,
        /// including CurrentTask rejecting an overlapping operation.
        /// </summary>
        private async void Back()
        {
            try
            {
                if (ConfirmActivityCancelIfRequired())
                {
                    CurrentTask = _executor.BackAsync();
                    await CurrentTask;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Asks about unsaved data in the current executable and, if allowed, cancels with Exit
        /// mode through CurrentTask.
        /// </summary>
        private async void Cancel()
        {
            try
            {
                if (ConfirmExecutableCancelIfRequired(Text.CancelConfirmationTitle, Text.CancelConfirmationMessage))
                {
                    CurrentTask = _executor.CancelAsync(CancelationMode.Exit);
                    await CurrentTask;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Reads the executor's flag live; BackCommand re-queries it when the executor reports
        /// CanBack changed.
        /// </summary>
        private bool CanBack()
        {
            return _executor.CanBack;
        }
        
        /// <summary>
        /// Also used by OnWindowClosing as the loop condition for cancelling nested work.
        /// </summary>
        private bool CanCancel()
        {
            return _executor.CanCancel;
        }

        /// <summary>
        /// The first close request is always canceled, and the method continues asynchronously.
        /// Once the core reaches Shutdowned, a later close event is allowed through at once, so
        /// shutdown does not loop back into this handler.
        /// </summary>
        public async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Once the core is Shutdowned, the handler returns without setting e.Cancel, so the
            // window closes normally.
            if (_core.CoreState == CoreState.Shutdowned)
                return;

            Logger.Debug("Closing requested");

            // Cancel the closing event and try to close the device
            e.Cancel = true;

            // Allow UI to be updated before showing the confirmation message...
            await Task.Yield();

            // Cancel any running executables or activities
            try
            {
                // Repeats while the executor still reports something cancellable, asking each time
                // if unsaved data exists. Declining returns early; because the close was already
                // cancelled above, the window then stays open.
                while (CanCancel())
                {
                    if (!ConfirmExecutableCancelIfRequired(Text.CloseConfirmationTitle, Text.CloseConfirmationMessage))
                        return;
                    await _executor.CancelAsync(CancelationMode.Exit, true);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            try
            {
                // ConfirmAndExecuteInteraction returns at once unless the core is Connected, so a
                // disconnected device skips this step.
                await ConfirmAndExecuteInteraction(InteractionTrigger.Disconnecting);

                CurrentActivityViewModel = null; //This is needed or else the UnloadDeviceAsync will fail.
                Logger.Debug("Starting core shutdown");
                // After shutdown completes, the Application.Shutdown call below closes the window,
                // and this handler then passes the close through because of the state check at the
                // top.
                await _core.Shutdown();
            }
            catch (InvalidOperationException exception)
            {
                // Both catches only log; in either case the application shutdown below still runs.
                Logger.Error(exception);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            // If we did not shutdown by default, we will do it now
            System.Windows.Application.Current.Shutdown();
        }

        #endregion

        #region ICoreInteraction

        /// <summary>
        /// An async void event handler, so the catch is what stops a failure in the state handling
        /// from escaping onto the dispatcher.
        /// </summary>
        private async void CoreCoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CoreCoreStateChangedInternal();
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Notifications go out first, then the switch acts on the core state as it is when this
        /// runs, which may already differ from the state that raised the event. Every listed case
        /// sets a ConnectionStatus key; a state not listed changes only the notifications.
        /// </summary>
        private async Task CoreCoreStateChangedInternal()
        {
            DisconnectCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("IsDeviceAvailable");
            RaisePropertyChanged("Context");

            switch (_core.CoreState)
            {
                // Binds to DSM, then requests the connect activity silently. The three specific
                // DSM exception types each show their own description; any other failure shows the
                // general one. Each of these paths asks the application to shut down. The general
                // Exception catch must stay last or it would catch the specific types first.
                case CoreState.Initialized:
                {
                    try
                    {
                        await _core.BindToDsm();
                    }
                    catch (DsmNoUserException ex)
                    {
                        Logger.Error("Cannot bind to DSM (DsmNoUserException)", ex);
                        NotificationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                        {
                            Title = LarsText.DsmErrorTitle,
                            Content = LarsText.DsmNoUserErrorDescription,
                            AcceptLabel = Text.Ok
                        });
                        System.Windows.Application.Current.Shutdown();
                    }
                    catch (DsmServiceProviderException ex)
                    {
                        Logger.Error("Cannot bind to DSM (DsmServiceProviderException)", ex);
                        NotificationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                        {
                            Title = LarsText.DsmErrorTitle,
                            Content = LarsText.DsmServiceProviderDescription,
                            AcceptLabel = Text.Ok
                        });
                        System.Windows.Application.Current.Shutdown();
                    }
                    catch (DsmSkillSetException ex)
                    {
                        Logger.Error("Cannot bind to DSM (DsmSkillSetException)", ex);
                        NotificationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                        {
                            Title = LarsText.DsmErrorTitle,
                            Content = LarsText.DsmSkillSetDescription,
                            AcceptLabel = Text.Ok
                        });
                        System.Windows.Application.Current.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Cannot bind to DSM (General problem)", ex);
                        NotificationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                        {
                            Title = LarsText.DsmErrorTitle,
                            Content = LarsText.DsmErrorDescription,
                            AcceptLabel = Text.Ok
                        });
                        System.Windows.Application.Current.Shutdown();
                    }

                    // Launch activity that connects to the device
                    await _executor.ActivateActivityAsync(typeof(ConnectActivity).FullName, ActivationFlags.Silence);
                    break;
                }
                // Clears stale device information, loads the DSM user, rebuilds the menu and sets
                // the shell to Idle, which lifts the initial Locked state. A failed session lookup
                // shows an error and requests application shutdown.
                case CoreState.Ready:
                {
                    ConnectionStatus = "Base:CoreStateReady";
                    DeviceStateInfo = null;
                    try
                    {
                        User = (await _dsmService.GetDsmSessionAsync()).User;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Cannot get session information from DSM", ex);
                        NotificationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                        {
                            Title = LarsText.DsmErrorTitle,
                            Content = LarsText.DsmErrorDescription,
                            AcceptLabel = Text.Ok
                        });
                        System.Windows.Application.Current.Shutdown();
                    }
                    RaisePropertyChanged("User");
                    UpdateGroups(true);
                    ShellViewState = ShellViewState.Idle;
                    break;
                }
                // Asks the user only when a context exists but has no DSM device yet. The view
                // model is initialized before Raise so its data is ready when the dialog shows.
                case CoreState.IdentifyingDevice:
                {
                    ConnectionStatus = "Base:CoreStateIdentifyingDevice";

                    // Confirm the identification if needed, i.e. if the device has not already been
                    // paired with a location. When paired the state will go straight to Connected.
                    if (_core.Context != null && _core.Context.DsmDevice == null)
                    {
                        // The DSM API setup needs to provide the device in order for the DSM methods
                        // to work as excepted. So we have to prepare the ViewModel by initializing it
                        // before it is used by the UI
                        var viewModel = new IdentificationRequestViewModel(_core, _dsmService);
                        await viewModel.Initialize();

                        // The TaskCompletionSource turns Raise's completion callback into
                        // something that can be awaited; its result is the confirmation the dialog
                        // returns.
                        var tcs = new TaskCompletionSource<IConfirmation>();

                        IdentificationRequest.Raise(viewModel, c => { tcs.SetResult(c); });

                        await tcs.Task;

                        // The core may have moved to another state while the dialog was open; in
                        // that case the answer is ignored.
                        if (_core.CoreState == CoreState.IdentifyingDevice)
                        {
                            // Confirming sends the chosen device to the core, and any failure is
                            // shown with its message. Declining unloads the device instead.
                            if (tcs.Task.Result.Confirmed)
                            {
                                try
                                {
                                    await _core.ConfirmDeviceIdentification(viewModel.SelectedDevice);
                                }
                                catch (Exception e)
                                {
                                    NotificationRequest.Raise(
                                                              new Confirmation(Confirmation.ConfirmationMode.Notify)
                                                              {
                                                                  Title = LarsText.Error,
                                                                  Content = e.Message,
                                                                  AcceptLabel = Text.Ok
                                                              });
                                }
                            }
                            else
                            {
                                await _core.UnloadDeviceAsync(CancellationToken.None);
                            }
                        }
                    }
                    break;
                }
                // The menu is rebuilt only when the core reports it visible; the Connected
                // interaction runs either way.
                case CoreState.Connected:
                {
                    ConnectionStatus = "Base:CoreStateConnected";

                    if (_core.GetMenuVisibility())
                    {
                        UpdateGroups(true);
                    }
                    await ConfirmAndExecuteInteraction(InteractionTrigger.Connected);
                    break;
                }
                case CoreState.Connecting:
                {
                    ConnectionStatus = "Base:CoreStateConnecting";
                    break;
                }
                case CoreState.Disconnecting:
                {
                    ConnectionStatus = "Base:CoreStateDisconnecting";
                    break;
                }
                // Clears device information and rebuilds the menu without copying executing flags
                // from the old menu; reused view models still keep their own flags.
                case CoreState.Disconnected:
                {
                    ConnectionStatus = "Base:CoreStateDisconnected";
                    DeviceStateInfo = null;
                    UpdateGroups(false);
                    break;
                }
                // Clearing Groups empties the menu while a device is being loaded; UpdateGroups
                // fills it again at Ready or Connected.
                case CoreState.LoadingDevice:
                {
                    ConnectionStatus = "Base:CoreStateLoadingDevice";
                    Groups = null;
                    break;
                }
                case CoreState.Uninitialized:
                {
                    ConnectionStatus = "Base:CoreStateUninitialized";
                    break;
                }
                case CoreState.ScanningForDevice:
                {
                    ConnectionStatus = "Base:CoreStateScanningForDevice";
                    break;
                }
                case CoreState.UnloadingDevice:
                {
                    ConnectionStatus = "Base:CoreStateUnloadingDevice";
                    Groups = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole menu from the context's device info, or the core's default one when
        /// there is no context. Tools from the device info and from the core go into a
        /// miscellaneous group, which is appended last only if non-empty. For activities and
        /// executables, an existing view model with the same Type is reused when it differs from
        /// the fresh one, so running state carries into the new menu. Items of any other class are
        /// skipped. Groups is assigned once at the end.
        /// </summary>
        private void UpdateGroups(bool checkIfExecuting = true)
        {
            IDeviceInfo deviceInfo = _core.Context?.DeviceInfo ?? _core.DefaultDeviceInfo;
            // Create groups
            List<MenuGroupViewModel> groups = new List<MenuGroupViewModel>();
            MenuGroupViewModel miscGroup = new MenuGroupViewModel("LARSIII:MiscellaneousMenuGroup");
            List<IMenuItemViewModel> miscItems = new List<IMenuItemViewModel>();
            // Null when there is no context; the "?.Contains(...) == true" checks below then treat
            // every group and item as allowed.
            List<string> exclusionList = _core.Context?.DeviceInfoExclusionList.GetDeviceInfoExclusionList();

            if (_core.Context != null)
            {
                // Device tool items come first, followed by tools the core itself knows about.
                miscItems.AddRange(_core.Context.DeviceInfo.ToolInfos.Select(info => new MenuItemViewModel<ITool>(_executor, new Item { Class = "Tool", Type = info.Type, DisplayName = info.DisplayName })));
            }
            if (_core.ToolInfos != null)
            {
                miscItems.AddRange(_core.ToolInfos.Select(info => new MenuItemViewModel<ITool>(_executor, new Item { Class = "Tool", Type = info.Type, DisplayName = info.DisplayName })));
            }

            miscGroup.Items = miscItems;

            // Default device information is never null but may be empty.
            foreach (IGroup g in deviceInfo.Groups)
            {
                List<IMenuItemViewModel> groupItems;
                // A device group carrying the miscellaneous key is not created separately; its
                // items are merged into the tool list of the miscellaneous group.
                if (g.DisplayName == "LARSIII:MiscellaneousMenuGroup")
                {
                    groupItems = miscItems;
                }
                else
                {
                    // Groups are excluded by their translated name only, while items below are
                    // excluded if either the translated or the raw name is listed.
                    if (exclusionList?.Contains(LocalizationManager.Translate(g.DisplayName)) == true)
                    {
                        continue;
                    }
                    MenuGroupViewModel group = new MenuGroupViewModel(g.DisplayName);
                    groupItems = new List<IMenuItemViewModel>();
                    group.Items = groupItems;
                    // The group is added before its items are filled, so groups.Last() below
                    // refers to the group being filled.
                    groups.Add(group);
                } 
                foreach (IItem item in g.Items)
                {
                    if (exclusionList?.Contains(LocalizationManager.Translate(item.DisplayName)) == true)
                        continue;
                    if (exclusionList?.Contains(item.DisplayName) == true)
                        continue;

                    if (item.Class == "Activity")
                    {
                        MenuItemViewModel<IActivity> activityMenuItemViewModel = new MenuItemViewModel<IActivity>(_executor, item);
                        IMenuItemViewModel existingMenuItemViewModel = GetMenuItemViewModel(activityMenuItemViewModel.Type);
                        // IsItemAlreadyExecuting reads the old _groups, because Groups is not
                        // replaced until the end of this method.
                        if (checkIfExecuting && IsItemAlreadyExecuting(activityMenuItemViewModel.Type))
                        {
                            activityMenuItemViewModel.SetIsExecuting();
                        }

                        // if item is found among groups.
                        if (existingMenuItemViewModel != null && !activityMenuItemViewModel.Equals(existingMenuItemViewModel))
                        {
                            activityMenuItemViewModel.SetIsNotExecuting();
                            MenuItemViewModel<IActivity> existingActivityItemViewModel = (MenuItemViewModel<IActivity>)existingMenuItemViewModel;
                            if (existingActivityItemViewModel.IsExecuting)
                            {
                                // This is a reference comparison of lists; it is true only when
                                // the current device group was merged into the miscellaneous
                                // group, otherwise the group just created is expanded.
                                if (groupItems.Equals(miscGroup.Items))
                                {
                                    miscGroup.IsExpanded = true;
                                }
                                else
                                {
                                    groups.Last().IsExpanded = true;
                                }
                            }

                            groupItems.Add(existingActivityItemViewModel);
                        }
                        else
                        {
                            groupItems.Add(activityMenuItemViewModel);
                        }
                    }
                    else if (item.Class == "Executable")
                    {
                        MenuItemViewModel<IExecutable> executableMenuItemViewModel = new MenuItemViewModel<IExecutable>(_executor, item);
                        IMenuItemViewModel existingMenuItemViewModel = GetMenuItemViewModel(executableMenuItemViewModel.Type);
                        if (checkIfExecuting && IsItemAlreadyExecuting(executableMenuItemViewModel.Type))
                        {
                            executableMenuItemViewModel.SetIsExecuting();
                        }
                        if (existingMenuItemViewModel != null && !executableMenuItemViewModel.Equals(existingMenuItemViewModel))
                        {
                            executableMenuItemViewModel.SetIsNotExecuting();
                            MenuItemViewModel<IExecutable> existingExecutableItemViewModel = (MenuItemViewModel<IExecutable>) existingMenuItemViewModel;
                            if (existingExecutableItemViewModel.IsExecuting)
                            {
                                if (groupItems.Equals(miscGroup.Items))
                                {
                                    miscGroup.IsExpanded = true;
                                }
                                else
                                {
                                    groups.Last().IsExpanded = true;
                                }
                            }
                            groupItems.Add(existingExecutableItemViewModel);
                            
                        }
                        else
                        {
                            groupItems.Add(executableMenuItemViewModel);
                        }
                    }
                }
            }
            // The miscellaneous group is appended last and only when it holds tools or merged
            // items.
            if (miscGroup.Items.Any())
                groups.Add(miscGroup);
            
            Groups = groups;
        }

        /// <summary>
        /// Returns the first item of the given Type from the first group that contains one, or null
        /// when Groups is null or no item matches.
        /// </summary>
        private IMenuItemViewModel GetMenuItemViewModel(string type)
        {
            IMenuGroupViewModel existingGroup = Groups?.FirstOrDefault(g => g.Items.Any(i => i.Type == type));
            return existingGroup?.Items.FirstOrDefault(i => i.Type == type);
        }

        /// <summary>
        /// Checks whether the item is already being executed, if so that item
        /// will stay expanded in the menu.
        /// </summary>
        /// <param name="type"> Item type </param>
        /// <returns> Returns true if the item is already executed, else false. </returns>
        private bool IsItemAlreadyExecuting(string type)
        {
            // Only the first group with any executing item is searched. For example, if group A
            // runs X and the query is for Y in group B, the result is false. A missing group or
            // item also gives false.
            IMenuGroupViewModel executingGroup = _groups?.FirstOrDefault(g => g.Items.Any(item => item.IsExecuting));
            return executingGroup?.Items.FirstOrDefault(i => i.Type == type)?.IsExecuting ?? false;
        }

        /// <summary>
        /// Returns true without asking when nothing is running or the executable has no unsaved
        /// data. The current executable is cast directly to IDataProducer, so it must implement
        /// that interface or the cast throws.
        /// </summary>
        private bool ConfirmExecutableCancelIfRequired(string title, string content)
        {
            if (_executor.CurrentExecutable != null && ((IDataProducer)_executor.CurrentExecutable).HasUnsavedData)
            {
                var confirm = new Confirmation(Confirmation.ConfirmationMode.Confirm)
                              {
                                  Title = title,
                                  Content = content
                              };
                CancelConfirmationRequest.Raise(confirm);
                return confirm.Confirmed;
            }
            return true;
        }

        /// <summary>
        /// Like the executable check, but tests the current activity of the current executable and
        /// always uses the cancel title and message.
        /// </summary>
        private bool ConfirmActivityCancelIfRequired()
        {
            if (_executor.CurrentExecutable != null && ((IDataProducer)_executor.CurrentExecutable.CurrentActivity).HasUnsavedData)
            {
                var confirm = new Confirmation(Confirmation.ConfirmationMode.Confirm)
                              {
                                  Title = Text.CancelConfirmationTitle,
                                  Content = Text.CancelConfirmationMessage
                              };
                CancelConfirmationRequest.Raise(confirm);
                return confirm.Confirmed;
            }
            return true;
        }

        /// <summary>
        /// Runs only with a context and a Connected core. It fetches the device's interaction for
        /// the trigger, stores the fetch in CurrentTask, and turns a non-null result into a dialog.
        /// The device executes the interaction only when the view runs AcceptTask, which first
        /// copies the user's remarks back onto the interaction.
        /// </summary>
        private async Task ConfirmAndExecuteInteraction(InteractionTrigger trigger)
        {
            if (_core.Context == null)
                return;

            if (_core.CoreState != CoreState.Connected)
                return;

            // A null task means the device has no interaction for this trigger, and nothing is
            // shown.
            var task = _core.Context.Device.GetInteractionAsync(trigger, CancellationToken.None);

            if (task != null)
            {
                try
                {
                    CurrentTask = task;
                }
                catch (InvalidOperationException e)
                {
                    // An overlapping operation only logs the message here; the task obtained above
                    // is still awaited below.
                    Logger.Error(e.Message);
                    
                    if (task.GetType() == typeof(UserConfirmation))
                    {
                        task = _core.Context.Device.GetExitServiceModeInteractionAsync(trigger, CancellationToken.None);
                    }
                }

                var interaction = await task;

                if (interaction != null)
                {
                    // A UserConfirmation becomes an accept/decline dialog, and any other
                    // interaction becomes notify-only; a missing title falls back to the generic
                    // confirm text.
                    var confirmation = new Confirmation(interaction is UserConfirmation
                                                            ? Confirmation.ConfirmationMode.Confirm
                                                            : Confirmation.ConfirmationMode.Notify)
                                       {
                                           Title = interaction.Title ?? LarsText.Confirm,
                                           Content = interaction.Message,
                                           Remarks = interaction.Remarks,
                                           AllowsRemarks = interaction.AllowsRemarks,
                                           AllowsRetry = interaction.AllowsRetry,
                                       };

                    confirmation.AcceptTask = async c =>
                                              {
                                                  interaction.Remarks = confirmation.Remarks;
                                                  await
                                                      _core.Context.Device.ExecuteInteractionAsync(trigger, interaction,
                                                          CancellationToken.None);
                                              };

                    UserInteractionRequest.Raise(confirmation);
                }
            }
        }
        #endregion

        /// <summary>
        /// Ignored unless the executor is Idle. Executables and activities first ask about unsaved
        /// data in the running executable; if the user declines, neither start branch is taken and
        /// nothing starts. Tools start without any confirmation.
        /// </summary>
        public void StartItem(IMenuItemViewModel viewModel)
        {
            if (_executor.State != ExecutorState.Idle)
                return;

            if (viewModel is MenuItemViewModel<IExecutable> &&
                ConfirmExecutableCancelIfRequired(Text.CancelConfirmationTitle, Text.CancelConfirmationMessage))
            {
                StartExecutable((MenuItemViewModel<IExecutable>)viewModel);
                return;
            }

            if (viewModel is MenuItemViewModel<IActivity> &&
                ConfirmExecutableCancelIfRequired(Text.CancelConfirmationTitle, Text.CancelConfirmationMessage))
            {
            
                StartActivity((MenuItemViewModel<IActivity>)viewModel);
                return;
            }

            if (viewModel is MenuItemViewModel<ITool>)
            {
                StartTool((MenuItemViewModel<ITool>)viewModel);
            }
        }

        /// <summary>
        /// Marks the item executing before activation so the menu reacts at once. The menu may be
        /// rebuilt during the await, so the view model of this Type is looked up again. If a
        /// different instance is now in the menu, it receives the activity and this one is cleared.
        /// On failure the menu is rebuilt without the executing check, and cancellations and
        /// connection-required errors go unlogged.
        /// </summary>
        private async void StartActivity(MenuItemViewModel<IActivity> viewModel)
        {
            try
            {
                viewModel.SetIsExecuting();

                IActivity item = await _executor.ActivateActivityAsync(viewModel.Item, ActivationFlags.StartProcessing);
                IMenuItemViewModel updatedViewModel = GetMenuItemViewModel(viewModel.Type);
                if (viewModel.Equals(updatedViewModel))
                {
                    viewModel.CurrentInstance = item;
                }
                else
                {
                    viewModel.SetIsNotExecuting();
                    ((MenuItemViewModel<IActivity>)updatedViewModel).CurrentInstance = item;
                }
            }
            catch (Exception ex)
            {
                viewModel.CurrentInstance = null;
                viewModel.SetIsNotExecuting();

                // Rebuilding with checkIfExecuting false keeps the failed item from being marked
                // executing again from the old menu.
                UpdateGroups(false);

                if (ex is OperationCanceledException)
                    return;
                if (ex is ConnectionRequiredException)
                    return;

                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Same pattern as StartActivity, using the executable activation and the executable view
        /// model type.
        /// </summary>
        private async void StartExecutable(MenuItemViewModel<IExecutable> viewModel)
        {
            try
            {
                viewModel.SetIsExecuting();

                IExecutable item = await _executor.ActivateExecutableAsync(viewModel.Item, ActivationFlags.StartProcessing);
                IMenuItemViewModel updatedViewModel = GetMenuItemViewModel(viewModel.Type);
                if (viewModel.Equals(updatedViewModel))
                {
                    viewModel.CurrentInstance = item;
                }
                else
                {
                    viewModel.SetIsNotExecuting();
                    ((MenuItemViewModel<IExecutable>)updatedViewModel).CurrentInstance = item;
                }
            }
            catch (Exception ex)
            {
                viewModel.CurrentInstance = null;
                viewModel.SetIsNotExecuting();

                UpdateGroups(false);

                if (ex is OperationCanceledException)
                    return;
                if (ex is ConnectionRequiredException)
                    return;

                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Public and callable directly; when called this way there is no executor idle check,
        /// which StartItem would otherwise apply first.
        /// </summary>
        public async void StartTool(MenuItemViewModel<ITool> viewModel)
        {
            try
            {
                await _core.StartToolAsync(viewModel.Type);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Starts the serial terminal tool by its fixed type name; failures are logged only.
        /// </summary>
        public async void StartTerminalTool()
        {
            try
            {
                await _core.StartToolAsync("PRIRONOR.Lars3.Tools.SerialTerminalTool");
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Each request opens settings with a fresh SettingsViewModel.
        /// </summary>
        private void OpenUserSettings()
        {
            SettingsRequest.Raise(new SettingsViewModel());
        }
    }
}
