/*
 * Runs one service session on the connected instrument as a polled state machine.
 * OnInitializeAsync requires a connection and reads the export path, and OnActivateAsync
 * subscribes to core state changes and sets Ready. RunAsync then calls RunStateMachine about once
 * a second, and each pass does at most one step: enter service, wait while the device reports
 * ReadyForService, wait for ServiceCompleted, copy reports into OutputPath, send service events,
 * leave service and close, then ReadyToFinish. In those states Finish only sets a request flag,
 * which the next pass turns into Finished and completion. Losing the connection moves the state to
 * Disconnected or NotConnected. ServiceActivityData carries the technician name and report list to
 * the view model.
 */
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Ana.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Logging;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Ana.Test
{
    /// <summary>
    /// Both setters notify only when the value changes. Reports compares by reference, so changing
    /// items of the same array raises nothing.
    /// </summary>
    public class ServiceActivityData : ObservableObject
    {
        private string _serviceTechnicianName;
        private string[] _reports;

        public string ServiceTechnicianName
        {
            get
            {
                return _serviceTechnicianName;
            }
            set
            {
                if (value != _serviceTechnicianName)
                {
                    _serviceTechnicianName = value;
                    RaisePropertyChanged(nameof(ServiceTechnicianName));
                }
            }
        }

        public string[] Reports
        {
            get
            {
                return _reports;
            }
            set
            {
                if (value != _reports)
                {
                    _reports = value;
                    RaisePropertyChanged(nameof(Reports));
                }
            }
        }


    }

    public class ServiceActivity : StartableActivity
    {
        private readonly ICore _core;
        /// <summary>
        /// Set by Finish, then read and cleared once at the start of each RunStateMachine pass.
        /// </summary>
        private AsyncRequest _asyncRequest = AsyncRequest.None;
        private enum AsyncRequest
        {
            None,
            Finish
        }

        private readonly AnaUsbDevice _device;
        private readonly IDsmSession _dsmSession;
        private readonly ReportServiceEvents _reportServiceEvents;
        private readonly Logger logger = new Logger();
        private static readonly ILogger Logger = new Logger();
        private ServiceActivityData _data = new ServiceActivityData();
        private ServiceState _serviceState;

        public override string Name => AnaText.MTService;

        public string OutputPath { get; set; }

        /// <summary>
        /// True in every state other than Inactive and Ready, including ReadyToFinish and Finished.
        /// </summary>
        public override bool HasUnsavedData => ServiceState != ServiceState.Inactive && ServiceState != ServiceState.Ready;

        public bool IsConnected
        {
            get { return _core.CoreState == CoreState.Connected; }
        }

        public ServiceActivityData Data
        {
            get
            {
                return _data;
            }
        }

        public ServiceState ServiceState
        {
            get { return _serviceState; }
            // Notifies only on a real change; ServiceActivityViewModel refreshes all its derived
            // properties from this notification.
            private set
            {
                if (value != _serviceState)
                {
                    _serviceState = value;
                    this.RaisePropertyChanged(nameof(ServiceState));
                }
            }
        }


        public ServiceActivity(
            AnaUsbDevice device,
            IDsmSession dsmSession,
            ICore core,
            ReportServiceEvents reportServiceEvents)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            if (dsmSession == null)
            {
                throw new ArgumentNullException(nameof(dsmSession));
            }

            if (reportServiceEvents == null)
            {
                throw new ArgumentNullException(nameof(reportServiceEvents));
            }

            _core = core;
            _device = device;
            _dsmSession = dsmSession;
            _reportServiceEvents = reportServiceEvents;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {

            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // A missing parameter, or a null Context or DeviceInfo, leaves OutputPath empty.
            string path = "ExportOutputPath";
            string copyfollowpath = string.Empty;
            _core.Context?.DeviceInfo?.TryReadParameter(path, ref copyfollowpath);
            OutputPath = copyfollowpath;

            await base.OnInitializeAsync(cancellationToken);

        }

        /// <summary>
        /// Builds the technician name as first name, a space and last name from the DSM user. Ready
        /// is the state in which the view model's Proceed starts the run.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;

            Data.ServiceTechnicianName = _dsmSession.User.FirstName + " " + _dsmSession.User.LastName;

            ServiceState = ServiceState.Ready;

            return Task.FromResult(0);
        }

        protected override void OnDeactivate()
        {
            // Inactive also ends the RunAsync loop at its next check.
            ServiceState = ServiceState.Inactive;

            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        /// <summary>
        /// From Disconnected the activity completes at once, because RunStateMachine has no step
        /// for that state. From ReadyToFinish or NotConnected only a request is left, and
        /// completion happens on the next pass, up to about a second later. Any other state throws.
        /// </summary>
        public void Finish()
        {
            if (ServiceState == ServiceState.Disconnected)
            {
                ServiceState = ServiceState.Finished;
                RaiseCompleted();
                return;
            }


            if (ServiceState != ServiceState.ReadyToFinish && ServiceState != ServiceState.NotConnected)
            {
                throw new InvalidOperationException();
            }

            _asyncRequest = AsyncRequest.Finish;

        }

        /// <summary>
        /// This is an async void event handler, so every exception is caught and logged here
        /// instead of leaving the handler.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, System.EventArgs e)
        {
            try
            {
                await CheckCoreState();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private async Task CheckCoreState()
        {
            await Task.Delay(50);
            RaisePropertyChanged(nameof(IsConnected));

            if (!IsConnected)
            {
                // Losing the connection counts as an interruption only mid-service. In Ready,
                // NotConnected, ReportsReceived or ReadyToFinish the state is left as it is.
                if (ServiceState != ServiceState.Ready && ServiceState != ServiceState.NotConnected && ServiceState != ServiceState.ReportsReceived && ServiceState != ServiceState.ReadyToFinish)
                {
                    ServiceState = ServiceState.Disconnected;
                }
            }
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {


            if (!IsConnected)
            {
                throw new ConnectionRequiredException();
            }

            do
            {
                try
                {
                    await RunStateMachine(cancellationToken);
                }
                catch (TimeoutException e)
                {
                    // After a timeout the loop polls every 300 ms until the core is no longer
                    // Connected. It then sets NotConnected, unless the state change handler has
                    // already set Disconnected.
                    logger.Error(e.Message);
                    while (_core.CoreState == CoreState.Connected)
                    {
                        await Task.Delay(300,cancellationToken);
                    }
                    if (ServiceState != ServiceState.Disconnected)
                        ServiceState = ServiceState.NotConnected;

                }
                catch (InvalidOperationException e)
                {
                    // Logged and retried on the next pass, for example when Connection finds no
                    // USB connection on the core.
                    Logger.Error(e);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    // Any other exception ends the run.
                    throw;
                }
                // Sets the polling interval; cancellation throws here and ends the run.
                await Task.Delay(1000, cancellationToken);

            } while (ServiceState != ServiceState.Finished && ServiceState != ServiceState.Inactive);

        }
        protected async Task RunStateMachine(CancellationToken cancellationToken)
        {

            // The request is copied and cleared first, so a Finish that arrives during this pass
            // stays pending for the next one.
            AsyncRequest asyncRequest = _asyncRequest;
            _asyncRequest = AsyncRequest.None;

            switch (ServiceState)
            {
                
                case ServiceState.Ready:
                    // AwaitingService is shown while EnterServiceAsync runs, and ReadyForService
                    // is set after it returns, whatever its result.
                    ServiceState = ServiceState.AwaitingService;
                    await _device.EnterServiceAsync(cancellationToken, Data.ServiceTechnicianName);
                    ServiceState = ServiceState.ReadyForService;
                    break;
                case ServiceState.ReadyForService:
                    {
                        var state = await _device.GetServiceStateAsync(cancellationToken);

                        // Any state other than ReadyForService counts as the service having
                        // started.
                        if (state != PRIRONOR.Lance.Platform.Services.ServiceState.ReadyForService)
                        {
                            ServiceState = ServiceState.ServiceInProgress;
                        }
                    }
                    break;
                case ServiceState.ServiceInProgress:
                    {
                        var state = await _device.GetServiceStateAsync(cancellationToken);
                        if (state == PRIRONOR.Lance.Platform.Services.ServiceState.ServiceCompleted)
                        {
                            ServiceState = ServiceState.AwaitingReports;
                        }
                        
                    }
                    break;
                case ServiceState.AwaitingReports:
                    {

                        string[] reports;
                        reports = await _device.GetListOfReportsAsync(cancellationToken);
                        // With no reports, the copy and event steps are skipped and Data.Reports
                        // keeps its value. In a fresh session that value is null, which selects
                        // the no-reports instruction.
                        if (reports == null || reports.Length < 1)
                        {
                            ServiceState = ServiceState.LeaveService;
                        }
                        else
                        {
                            logger.Info("Reports Length:"+reports.Length.ToString());
                            var fullpath = await _device.GetPropertyAsync(cancellationToken, "applicationfolder.lars");
                            // An empty property falls back to this fixed folder on the device.
                            if (fullpath == string.Empty)
                                fullpath = @"/SD Card/application/lars/";

                            if (!Directory.Exists(OutputPath))
                            {
                                Directory.CreateDirectory(OutputPath);
                                logger.Info("CreateDirecotry:" + OutputPath);
                            }

                            foreach (string report in reports)
                            {
                                // Example: folder /SD Card/application/lars/ and report r1.pdf
                                // give /SD Card/application/lars/r1.pdf. The same report name is
                                // used for the local file under OutputPath.
                                var filename = Path.Combine(fullpath, report);
                                var byteArray = await _device.GetFileAsync(cancellationToken, filename);
                                // FileMode.Create overwrites a local file of the same name from an
                                // earlier session.
                                using (FileStream fs = new FileStream(Path.Combine(OutputPath, report), FileMode.Create))
                                {
                                    fs.Write(byteArray, 0, byteArray.Length);
                                }
                            }
                            // Set only after every file has been written, so a failed download
                            // leaves Reports unchanged.
                            Data.Reports = reports;
                            ServiceState = ServiceState.SendServiceEvents;

                        }

                    }
                    break;
                case ServiceState.SendServiceEvents:
                    {
                        await _reportServiceEvents.SendServiceEvents(cancellationToken, Data.Reports, OutputPath);
                        ServiceState = ServiceState.LeaveService;
                    }
                    break;
                case ServiceState.LeaveService:
                    {
                        // Leaves service mode before closing the connection.
                        await _device.LeaveServiceAsync(cancellationToken);
                        await _device.CloseAsync(cancellationToken);
                        ServiceState = ServiceState.ReadyToFinish;
                    }
                    break;
                case ServiceState.ReadyToFinish:
                case ServiceState.NotConnected:
                    // These states stay here on each pass until Finish has left a request.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        ServiceState = ServiceState.Finished;
                        RaiseCompleted();
                    }
                    break;

            }

        }
    }
}
