/*
 * Binds the data export activity to the UI through four commands. Proceed, open-file and get-data
 * are enabled from the activity's State, so get-data is usable in Ready and the other two in
 * ReadyToFinish, with open-file also needing a non-empty result path. Failures from the activity
 * are logged instead of propagated, and a missing connection additionally publishes a
 * ConnectionRequiredEvent. The service-manual command opens a document from the media manager by a
 * fixed key.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport
{
    public class DataExportActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly DataExportActivity _activity;
        private readonly IMediaManager _mediaManager;
        private readonly IEventNotifier _eventNotifier;

        private static readonly ILogger Logger = new Logger();

        public string Name => _activity.Name;

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand OpenResultFileCommand { get; }
        public DelegateCommand GetDataCommand { get; }
        public DelegateCommand OpenServiceManualCommand { get; }

        public string ProceedLabel => AquariusText.Finish;

        protected string ChecklistServiceManualNumber => "ServiceManual";
        
        public Instruction Instruction => new Instruction(AquariusText.DataExportInstruction);

        public DataExportActivityViewModel(DataExportActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            _activity = activity;
            _mediaManager = mediaManager;
            _eventNotifier = eventNotifier;

            _activity.PropertyChanged += Activity_PropertyChanged;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            OpenResultFileCommand = new DelegateCommand(OpenResultFile, CanOpenResultFile);
            GetDataCommand = new DelegateCommand(GetData, CanGetData);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
        }

        /// <summary>
        /// Any activity property change re-evaluates all three state-dependent commands; the
        /// service-manual command has no condition to refresh.
        /// </summary>
        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            GetDataCommand.RaiseCanExecuteChanged();
            OpenResultFileCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// OperationCanceledException is swallowed silently and any other exception is only logged,
        /// so proceeding never throws to the caller.
        /// </summary>
        public virtual void Proceed()
        {
            try
            {
                _activity.Finish();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Declared async void so it can serve as the command action; every exception is caught
        /// here because nothing awaits this method.
        /// </summary>
        public async void GetData()
        {
            try
            {
                await _activity.GetData();
            }
            catch (ConnectionRequiredException e)
            {
                // The event lets other parts of the application react to the missing connection;
                // the error is logged afterwards.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                Logger.Error(e);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Starts the exported file by its path through Process.Start; any failure, including one
        /// caused by an empty path, is ignored.
        /// </summary>
        private void OpenResultFile()
        {
            try
            {
                Process.Start(_activity.ResultFileFullPath);
            }
            catch
            {
                // ignored
            }
        }

        private bool CanProceed()
        {
            return _activity.State == DataExportActivityState.ReadyToFinish;
        }
        /// <summary>
        /// Opening is allowed only after a finished export that produced a path.
        /// </summary>
        private bool CanOpenResultFile()
        {
            return _activity.State == DataExportActivityState.ReadyToFinish && _activity.ResultFileFullPath != string.Empty;
        }
        private bool CanGetData()
        {
            return _activity.State == DataExportActivityState.Ready;
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument(ChecklistServiceManualNumber);
        }

        /// <summary>
        /// Checks availability under the same key the open command uses.
        /// </summary>
        public bool HasServiceManual
        {
            get { return _mediaManager.IsDocumentAvailable(ChecklistServiceManualNumber); }
        }

    }
}
