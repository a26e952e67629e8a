/*
 * Runs a direct-connect session that checks a balance against the device record in the core
 * context and, once it passes, hands a DirectConnectService to a server. Activation switches the
 * balance to user mode and runs Validation. After that, the view drives the flow through Proceed
 * and Finish, which set the volatile AsyncReq flag. The RunAsync loop reads that flag every 250
 * ms, after a RunStateMachine pass. The loop starts the service, handles reconnects after a
 * ConnectorException, and on Finish writes a record from the start and end balance status and the
 * service's request list before stopping the service. State and status changes raise
 * PropertyChanged so the view can follow the flow.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Converter;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    public class DirectConnectMiraCalActivity : StartableActivity
    {
        #region Fields
        protected readonly IArmService _armService;
        protected readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        protected readonly ICore _core;
        private readonly IEventNotifier _eventNotifier;

        /// <summary>
        /// Receives the service in StartService and StopService, and sends the fault message when
        /// the activity is deactivated mid-request.
        /// </summary>
        private readonly IDirectConnectServerV2 _server;

        /// <summary>
        /// Created by InitializeService and set to null by DeInitializeService. RequestInProgress
        /// treats null as "no request", but Requests does not check for null.
        /// </summary>
        protected DirectConnectService _service;
        private readonly IRecordService _recordService;

        protected readonly IWeightProvider _weightProvider;


        protected DirectConnectMiraCalState _state;
        /// <summary>
        /// These values are captured by Validation and stay public so the view can show them.
        /// CreateRecord writes UnitBal and ReadabilityBal into the record.
        /// </summary>
        public string SerialNumberDSM;
        public string SerialNumberBal;

        public string ModelDsm;
        public string ModelBal;
        public string UnitDisplaystring;
        public Unit UnitDsm;
        public string UnitBal;

        public decimal D1digitsDsm;
        public Readability ReadabilityBal;

        protected VerifyStatus _measurementUnitStatus;
        public VerifyStatus _levelStatus;
        private VerifyStatus _readabilityStatus;
        /// <summary>
        /// Stays IsNotAvailable until Validation reads a weight sample. Validation reaches
        /// AwaitingServiceStart only when this is exactly Normal.
        /// </summary>
        public LoadRange WeightStatus = LoadRange.IsNotAvailable;
        public VerifyStatus SerialNumberStatus;
        public VerifyStatus InstrumentTypeStatus;
        /// <summary>
        /// Disconnected sets this to Fail and a successful reconnect sets it to Pass. From a
        /// service-issue state, Proceed asks for a reconnect only while it is Fail.
        /// </summary>
        public VerifyStatus ConnectionStatus = VerifyStatus.NotDone;
        /// <summary>
        /// Snapshots taken after the first Validation in OnActivateAsync and updated by Proceed.
        /// Proceed compares them with the current results to see what changed since the operator
        /// last confirmed.
        /// </summary>
        protected VerifyStatus priorLevelStatus;
        protected VerifyStatus priorReadabilityStatus;

        protected static readonly ILogger Logger = new Logger();

        /// <summary>
        /// Delay in milliseconds between passes of the RunAsync loop.
        /// </summary>
        private static readonly int CycleTime = 250;
        /// <summary>
        /// Set once RunAsync begins. Proceed calls StartAsync only while this is false, so later
        /// start requests go through AsyncReq alone.
        /// </summary>
        private bool runAsyncStarted;
        /// <summary>
        /// Captured by StartStatusRecord when the service starts, and paired with end values in
        /// CreateRecord.
        /// </summary>
        private DateTime StartDirectConnect;
        private NamedRecordPart BalanceStartStatus;
        private NamedRecordPart AdjustmentStartStatus;


        /// <summary>
        /// Written by Proceed, Finish and Disconnected, and read and reset to None by the RunAsync
        /// loop. Volatile makes each read fetch the latest written value.
        /// </summary>
        protected volatile AsyncRequest AsyncReq = AsyncRequest.None;

        #endregion

        #region Properties
        public override string Name => Text.DirectConnect;

        /// <summary>
        /// Raises PropertyChanged only when the value really changes. Proceed calls
        /// RaisePropertyChanged(nameof(State)) directly when it needs the view to react without a
        /// state change.
        /// </summary>
        public virtual DirectConnectMiraCalState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }
       
        /// <summary>
        /// Unlike State, these three setters raise PropertyChanged on every assignment, even when
        /// the value is the same.
        /// </summary>
        public VerifyStatus MeasurementUnitStatus
        {
            get
            {
                return _measurementUnitStatus;
            }
            set
            {
                _measurementUnitStatus = value;
                RaisePropertyChanged(nameof(MeasurementUnitStatus));
            }
        }

        public VerifyStatus LevelStatus
        {
            get
            {
                return _levelStatus;
            }
            set
            {
                _levelStatus = value;
                RaisePropertyChanged(nameof(LevelStatus));
            }
        }

        public VerifyStatus ReadabilityStatus
        {
            get
            {
                return _readabilityStatus;
            }
            set
            {
                _readabilityStatus = value;
                RaisePropertyChanged(nameof(ReadabilityStatus));
            }
        }


        public override bool HasUnsavedData => false;
        #endregion

        #region Construction
        /// <summary>
        /// Requires all eight dependencies to be non-null and throws ArgumentNullException naming
        /// the first one that is null.
        /// </summary>
        public DirectConnectMiraCalActivity(IDirectConnectServerV2 server, IArmService armService, ICore core, IBalance balance, IBalanceModeManager balanceModeManager, IEventNotifier eventNotifier, IWeightProvider weightProvider, IRecordService recordService)
        {
            if (armService == null)
            {
                throw new ArgumentNullException(nameof(armService));
            }

            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            if (weightProvider == null)
            {
                throw new ArgumentNullException(nameof(weightProvider));
            }

            _armService = armService;
            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _core = core;
            _eventNotifier = eventNotifier;
            _recordService = recordService;

            _server = server;

            _weightProvider = weightProvider;
        }


        /// <summary>
        /// Leaves the balance, mode manager and weight provider null. StartStatusRecord and
        /// CreateRecord test _balance and skip the balance status parts when it is null.
        /// </summary>
        public DirectConnectMiraCalActivity(IDirectConnectServerV2 server, IArmService armService, ICore core, IEventNotifier eventNotifier, IRecordService recordService)
        {
            if (armService == null)
            {
                throw new ArgumentNullException(nameof(armService));
            }
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            _armService = armService;
            _core = core;
            _eventNotifier = eventNotifier;
            _recordService = recordService;

            _server = server;

            _balance = null;
            _balanceModeManager = null;
            _weightProvider = null;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Any property change on the service, whichever property it is, is forwarded as a
        /// RequestInProgress change.
        /// </summary>
        protected void _service_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(RequestInProgress));
        }

        public bool RequestInProgress
        {
            get
            {
                if (_service == null)
                {
                    return false;
                }

                return _service.RequestInProgress;
            }
        }

        /// <summary>
        /// Reads straight from _service, so it needs a live service; CreateRecord calls it before
        /// DeInitializeService clears the field.
        /// </summary>
        public ObservableCollection<Request> Requests
        {
            get
            {
                return _service.Requests;
            }
        }

        /// <summary>
        /// Acts by current State. In AwaitingServiceStart it switches the balance on, re-validates
        /// and may start the service. In VerificationFailed it only re-validates. In ServiceStarted
        /// it finishes. In either service-issue state it asks for a reconnect when the connection
        /// failed.
        /// </summary>
        public async void Proceed()
        {
            switch (State)
            {
                case DirectConnectMiraCalState.AwaitingServiceStart:
                    // Repeated calls while a start request is pending do nothing until AsyncReq is
                    // reset to None.
                    if (AsyncReq != AsyncRequest.AwaitingStartService)
                    {
                        AsyncReq = AsyncRequest.AwaitingStartService;

                        try
                        {
                            // Only a ConnectorException gets a reaction here; other errors from
                            // switching on are ignored, and Validation runs anyway.
                            await SwitchBalanceOn(CancellationTokenSource.Token);
                        }
                        catch (ConnectorException)
                        {
                            _eventNotifier.Publish(new ConnectionRequiredEvent());
                        }
                        catch (Exception) { }

                        try
                        {
                            // A ConnectorException publishes ConnectionRequiredEvent and clears
                            // AsyncReq so the operator can retry; other exceptions are not caught.
                            await Validation(CancellationTokenSource.Token);
                        }
                        catch (ConnectorException)
                        {
                            _eventNotifier.Publish(new ConnectionRequiredEvent());
                            AsyncReq = AsyncRequest.None;
                            break;
                        }
                     
                        // The prior-status checks make the operator confirm twice. A readability
                        // that has just turned to Fail re-raises State so the view can warn, and
                        // it, a changed level status or a failed verification resets AsyncReq so
                        // the next Proceed re-runs this block. Only when nothing changed since the
                        // last call is the service start requested.
                        if (State == DirectConnectMiraCalState.AwaitingServiceStart)
                        {
                            // Example: prior readability is Pass and validation now reports Fail.
                            // The first Proceed stores Fail and starts nothing; a second Proceed
                            // with unchanged results reaches the start branch.
                            if (priorReadabilityStatus != VerifyStatus.Fail && ReadabilityStatus == VerifyStatus.Fail)
                            {
                                priorReadabilityStatus = ReadabilityStatus;
                                AsyncReq = AsyncRequest.None;
                                RaisePropertyChanged(nameof(State));
                            }
                            else
                            if (priorLevelStatus != LevelStatus)
                            {
                                priorLevelStatus = LevelStatus;
                                AsyncReq = AsyncRequest.None;
                            }
                            else
                           
                            {
                                // The RunAsync loop picks this up: it records the start status,
                                // sets ServiceStarted and calls _server.StartService.
                                AsyncReq = AsyncRequest.StartService;
                                if (!runAsyncStarted)
                                {
                                    // StartingService is set before StartAsync so the view shows
                                    // progress while the run loop starts.
                                    State = DirectConnectMiraCalState.StartingService;
                                    await StartAsync();
                                }
                            }
                        }
                        else
                        {
                            // Validation ended in VerificationFailed, so the request is cleared
                            // and a later Proceed can try again.
                            AsyncReq = AsyncRequest.None;
                        }
                    }
                    break;
                case DirectConnectMiraCalState.VerificationFailed:
                    try
                    {
                        // Re-validates only. Even when this reaches AwaitingServiceStart, the
                        // service is not started until the next Proceed, which compares against
                        // the prior statuses updated below.
                        await Validation(CancellationTokenSource.Token);
                    }
                    catch (ConnectorException)
                    {
                        _eventNotifier.Publish(new ConnectionRequiredEvent());
                        break;
                    }
                    if (State == DirectConnectMiraCalState.AwaitingServiceStart)
                    {
                        if (priorReadabilityStatus != VerifyStatus.Fail && ReadabilityStatus == VerifyStatus.Fail)
                        {
                            priorReadabilityStatus = ReadabilityStatus;
                            RaisePropertyChanged(nameof(State));
                        }
                        else
                        { 
                            priorLevelStatus = LevelStatus;
                        }
                    }
                    break;
                case DirectConnectMiraCalState.ServiceStarted:
                    Finish();
                    break;
                case DirectConnectMiraCalState.ServiceIssueFoundServiceInactive:
                case DirectConnectMiraCalState.ServiceIssueFoundServiceActive:
                    // Proceed is ignored for a service issue such as a unit mismatch while the
                    // connection is fine.
                    if (ConnectionStatus == VerifyStatus.Fail)
                        AsyncReq = AsyncRequest.Reconnect;
                    break;
            }
        }

        /// <summary>
        /// RunAsync then writes the record, stops the service, sets Finished and raises Completed.
        /// </summary>
        public void Finish()
        {
            AsyncReq = AsyncRequest.Finish;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Fails with ConnectionRequiredException before any service is created when the core is
        /// not connected.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            InitializeService(cancellationToken);

            await base.OnInitializeAsync(cancellationToken);
        }

        protected virtual void InitializeService(CancellationToken cancellationToken)
        {
            // The service gets the initialization token, and its PropertyChanged feeds
            // RequestInProgress.
            _service = new DirectConnectService(_balance,_weightProvider, cancellationToken);
            _service.PropertyChanged += _service_PropertyChanged;
        }

        protected virtual void DeInitializeService()
        {
            // Stops the service on the server, then drops the reference so RequestInProgress reads
            // false.
            _server.StopService(_service);
            _service = null;
        }

        /// <summary>
        /// Order: base activation, then the switch to user balance mode, then the first Validation.
        /// A ConnectorException during the mode switch becomes ConnectionRequiredException.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            try
            {
                await SwitchBalanceMode(cancellationToken);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }

            State = DirectConnectMiraCalState.Verifying;

            await Validation(cancellationToken);
            // Takes the snapshot only after the first validation, so Proceed's change checks start
            // from what the operator first saw.
            priorReadabilityStatus = ReadabilityStatus; 
            priorLevelStatus = LevelStatus;
        }

        protected override void OnDeactivate()
        {
            if (RequestInProgress)
            {
                // A request still running gets a fault reply from the server before the service is
                // stopped.
                _server.SendFaultException("direct connect was cancelled");
            }

            DeInitializeService();

            base.OnDeactivate();
        }

        /// <summary>
        /// Checks serial number and model name from the core context against the balance, then
        /// level, the weight's load range, the display unit against the device's configured unit,
        /// and readability. Intermediate VerificationFailed assignments may flicker, but the last
        /// statement fixes the final state.
        /// </summary>
        protected virtual async Task Validation(CancellationToken cancellationToken)
        {
            SerialNumberDSM = _core.Context.DsmDevice.SerialNumber;
        
                SerialNumberBal = await _balance.GetSerialNumberAsync(cancellationToken);

            // C# string != is an ordinal, case-sensitive comparison, so "A1" and "a1" fail.
            if (SerialNumberDSM != SerialNumberBal)
            {
                SerialNumberStatus = VerifyStatus.Fail;
                State = DirectConnectMiraCalState.VerificationFailed;
            }
            else
            {
                SerialNumberStatus = VerifyStatus.Pass;
            }

            ModelBal = await _balance.GetModelNameAsync(cancellationToken);
            ModelDsm = _core.Context.DsmDevice.ModelName;
            if (ModelDsm != ModelBal)
            {
                InstrumentTypeStatus = VerifyStatus.Fail;
                State = DirectConnectMiraCalState.VerificationFailed;
            }
            else
            {
                InstrumentTypeStatus = VerifyStatus.Pass;
            }

            // Writes the backing field without notification; the property assignment further down
            // raises the change.
            _measurementUnitStatus = VerifyStatus.NotDone;

            InclinationState inclinationState = await _balance.GetInclinationState(cancellationToken);
            // Only Level passes; NotAvailable means no level sensor and is reported, not
            // failed. Any other inclination state fails.
            VerifyStatus levelStatus = inclinationState != InclinationState.Level && inclinationState != InclinationState.NotAvailable ? VerifyStatus.Fail : (inclinationState == InclinationState.NotAvailable ? VerifyStatus.NotAvailable : VerifyStatus.Pass);
           
            VerifyStatus measurementUnitStatus;

            VerifyStatus readabilityStatus;
            try
            {
                // An exception from reading the weight or looking up the device is caught below:
                // it is logged, unit and readability become NotAvailable, and WeightStatus keeps
                // its previous value.
                IWeightSample weightSample = await _weightProvider.GetCurrentWeight(cancellationToken);
                WeightStatus = weightSample.LoadRange;

                // At overload or underload, unit and readability are not checked. The final state
                // fails because WeightStatus is not Normal.
                if (weightSample.LoadRange == LoadRange.Overload || weightSample.LoadRange == LoadRange.Underload)
                {
                    measurementUnitStatus = VerifyStatus.NotAvailable;
                    readabilityStatus = VerifyStatus.NotAvailable;
                    State = DirectConnectMiraCalState.VerificationFailed;
                }
                else
                {
                    Device device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);

                    // The null-conditional yields null when the device has no weighing
                    // configuration data.
                    UnitDisplaystring = device.DeviceConfigurationWeighingData?.UnitOfMeasure;
                    UnitDsm = UnitMethods.ToUnit(UnitDisplaystring);
                    UnitBal = weightSample.DisplayUnit.LocaleInvariantAbbreviation();
                    // With no load range available, the balance's own unit is shown, and the unit
                    // counts as NotAvailable. That alone makes the final state VerificationFailed.
                    if (weightSample.LoadRange == LoadRange.IsNotAvailable)
                    {
                        UnitDisplaystring = UnitBal;
                        measurementUnitStatus = VerifyStatus.NotAvailable;
                    }
                    else
                   

                    if (UnitDsm != weightSample.DisplayUnit)
                    {
                        measurementUnitStatus = VerifyStatus.Fail;
                    }
                    else
                    {
                        measurementUnitStatus = VerifyStatus.Pass;
                    }
                    try
                    {
                        ReadabilityBal = await _balance.GetReadability(cancellationToken);
                        // Only readability P1 (one digit) passes; a read error gives NotAvailable instead of
                        // failing validation.
                        readabilityStatus = ReadabilityBal == Readability.P1 ? VerifyStatus.Pass : VerifyStatus.Fail;

                    }
                    catch (Exception)
                    {
                        readabilityStatus = VerifyStatus.NotAvailable;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                measurementUnitStatus = VerifyStatus.NotAvailable;
                readabilityStatus = VerifyStatus.NotAvailable;
                State = DirectConnectMiraCalState.VerificationFailed;
            }

            // The three results are assigned together at the end, so each raises PropertyChanged
            // once per validation.
            LevelStatus = levelStatus;
            MeasurementUnitStatus = measurementUnitStatus;
            ReadabilityStatus = readabilityStatus;


            // The final state ignores the level and readability results: only serial, model, a
            // unit that was checked and passed, and a load range of exactly Normal decide between
            // VerificationFailed and AwaitingServiceStart. Every VerificationFailed set earlier in
            // this method meets one of these conditions, so it stands.
            State = (SerialNumberStatus == VerifyStatus.Fail ||
                InstrumentTypeStatus == VerifyStatus.Fail ||
                MeasurementUnitStatus != VerifyStatus.Pass ||
                WeightStatus != LoadRange.Normal)

                ?

                DirectConnectMiraCalState.VerificationFailed : DirectConnectMiraCalState.AwaitingServiceStart;
        }

        /// <summary>
        /// Makes sure the balance is in User mode and maps the manager's progress callback to
        /// SwitchingBalanceMode or BalanceModeSwitched. Cancellation returns false; other
        /// exceptions reach the caller.
        /// </summary>
        protected virtual async Task<bool> SwitchBalanceMode(CancellationToken cancellationToken)
        {
            bool bResult = true;
            try
            {
                await _balanceModeManager.EnsureModeAsync(BalanceMode.User, state =>
                {
                    State = (state == BalanceModeManagerState.ChangeOngoing) ? DirectConnectMiraCalState.SwitchingBalanceMode : DirectConnectMiraCalState.BalanceModeSwitched;

                }, cancellationToken);
            }
            catch (OperationCanceledException) { bResult = false; }

            return bResult;
        }


        protected virtual async Task SwitchBalanceOn(CancellationToken cancellationToken)
        {
            await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);

        }

        /// <summary>
        /// Captures the balance and adjustment status at service start (only with a balance) plus
        /// the start time. CreateRecord pairs these with the end values.
        /// </summary>
        private async Task StartStatusRecord(CancellationToken cancellationToken)
        {
            if (_balance != null)
            {
                BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);
            }
            StartDirectConnect = DateTime.Now;
        }

       
        /// <summary>
        /// Builds a record from the start and end status parts, a parameter block with times, unit,
        /// readability and level, and one table row per service request. FinishRecord runs after
        /// the try block whether or not it failed, and failures are only logged at debug level.
        /// </summary>
        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                _recordService.StartRecord(GetType().FullName);


                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

                if (_balance != null)
                {
                    _recordService.AppendPart(BalanceStartStatus);
                    _recordService.AppendPart(AdjustmentStartStatus);
                    _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, cancellationToken));
                    _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, cancellationToken));
                }

                FormattedResult result = new FormattedResult();
                result.AppendParameter(new Parameter { Key = "" });
                // The "G" format gives the general date and time pattern of the current culture.
                result.AppendParameter(new Parameter { Key = "Balance:StartDirectconnect", Value = StartDirectConnect.ToString("G") });
                result.AppendParameter(new Parameter { Key = "Balance:EndDirectconnect", Value = DateTime.Now.ToString("G") });
                result.AppendParameter(new Parameter { Key = "" });
                result.AppendParameter(new Parameter { Key = "Balance:Settings" });
                result.AppendParameter(new Parameter { Key = "" });
                result.AppendParameter(new Parameter { Key = "Balance:Unit", Value = UnitBal });
                EnumToDisplayAttributeConverter readabilityConverter = new EnumToDisplayAttributeConverter();
                // The converter with parameter "Name" turns an enum into its display name; the
                // same instance also converts RequestedService and RequestStatus below.
                result.AppendParameter(new Parameter { Key = "Balance:Readability", Value = (string)readabilityConverter.Convert(ReadabilityBal, typeof(Readability), "Name", System.Globalization.CultureInfo.InvariantCulture) });
                // Pass maps to Leveled and Fail to OutOfLevel; every other status, NotAvailable or
                // NotDone, maps to SensorNotAvailable.
                String levelStatus = LevelStatus == VerifyStatus.Pass ? Text.Leveled : (LevelStatus == VerifyStatus.Fail ? Text.OutOfLevel : Text.SensorNotAvailable);
                result.AppendParameter(new Parameter { Key = "Balance:LevelStatus", Value = levelStatus });
                result.AppendParameter(new Parameter { Key = "" });
                result.AppendTableHeader(new TableHeader { Keys = new string[] { "Balance:DateTime", "Balance:RequestedService", "Balance:Status" } });
                foreach (Request request in Requests)
                {
                    result.AppendTableRow(new TableRow { Values = new string[] { request.DateTime.ToString("G"), (string)readabilityConverter.Convert(request.RequestedService, typeof(RequestedService), "Name", System.Globalization.CultureInfo.InvariantCulture), (string)readabilityConverter.Convert(request.Status, typeof(RequestStatus), "Name", System.Globalization.CultureInfo.InvariantCulture) } });
                }
                _recordService.AppendPart(result);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            _recordService.FinishRecord();
        }

        /// <summary>
        /// Each pass runs the state machine only while a service exists and no request is in
        /// progress. It then checks AsyncReq in a fixed order: StartService, Finish, Cancel,
        /// Reconnect. Each flag is reset to None before it is acted on, so each request is handled
        /// once.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            runAsyncStarted = true;

            try
            {
                while (State != DirectConnectMiraCalState.Finished)
                {
                    try
                    {
                        if (_service != null && !_service.RequestInProgress)
                        {
                            await RunStateMachine(cancellationToken);
                        }
                    }
                    catch (ConnectorException ex)
                    {
                        Logger.Error(ex.Message);
                        // Disconnected sets AsyncReq to Reconnect, which the same pass handles
                        // further down.
                        Disconnected();
                    }

                    if (AsyncReq == AsyncRequest.StartService)
                    {
                        AsyncReq = AsyncRequest.None;
                        await StartStatusRecord(cancellationToken);
                        // State becomes ServiceStarted before the server call; a failure in
                        // StartService is only logged and the state stays.
                        State = DirectConnectMiraCalState.ServiceStarted;

                        try
                        {
                            _server.StartService(_service);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error(ex.Message);
                        }
                    }

                    if (AsyncReq == AsyncRequest.Finish)
                    {
                        AsyncReq = AsyncRequest.None;
                        // The record is written before DeInitializeService because CreateRecord
                        // reads Requests from the live service.
                        await CreateRecord(CancellationTokenSource.Token);
                        DeInitializeService();
                        State = DirectConnectMiraCalState.Finished;
                        RaiseCompleted();
                        return;
                    }

                    // Cancel ends the activity like Finish, but without writing a record.
                    if (AsyncReq == AsyncRequest.Cancel)
                    {
                        AsyncReq = AsyncRequest.None;
                        DeInitializeService();
                        State = DirectConnectMiraCalState.Finished;
                        RaiseCompleted();
                        return;
                    }

                    if (AsyncReq == AsyncRequest.Reconnect)
                    {
                        AsyncReq = AsyncRequest.None;
                        _eventNotifier.Publish(new ConnectionRequiredEvent());

                        // If the core is connected again, an active service returns to
                        // ServiceStarted and an inactive one to Verifying so the next pass
                        // re-validates. Otherwise the issue state stays and Proceed must ask
                        // again.
                        if (_core.CoreState == CoreState.Connected)
                        {
                            ConnectionStatus = VerifyStatus.Pass;
                            if (State == DirectConnectMiraCalState.ServiceIssueFoundServiceActive)
                            {
                                State = DirectConnectMiraCalState.ServiceStarted;
                            }
                            else
                            {
                                State = DirectConnectMiraCalState.Verifying;
                            }
                        }
                    }

                    // A cancelled token makes Task.Delay throw OperationCanceledException. That is
                    // caught below: the service is stopped and the activity completes as Finished,
                    // with no record.
                    await Task.Delay(CycleTime, cancellationToken);
                }
            }
            catch (OperationCanceledException ex)
            {
                Logger.Error(ex.Message);
                DeInitializeService();
                State = DirectConnectMiraCalState.Finished;
                RaiseCompleted();
            }
            catch (Exception)
            {
                // Any other exception marks the result Failed and is rethrown.
                Result = ExecutorResult.Failed;
                throw;
            }
        }

        /// <summary>
        /// While connected, the three verification states re-run Validation on every cycle. Any
        /// other state only checks the current display unit against UnitDsm from the last
        /// validation.
        /// </summary>
        protected virtual async Task RunStateMachine(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                if (State == DirectConnectMiraCalState.Verifying || State==DirectConnectMiraCalState.VerificationFailed || State == DirectConnectMiraCalState.AwaitingServiceStart)
                {
                    await Validation(cancellationToken);
                }
                else
                {
                    IWeightSample weightSample = await _weightProvider.GetCurrentWeight(cancellationToken);

                    // A sample with Unit.None is accepted. Example: if the balance switches to a
                    // unit other than UnitDsm, the state becomes ServiceIssueFoundServiceActive;
                    // it returns to ServiceStarted on the first cycle where the unit matches
                    // again.
                    if (weightSample.DisplayUnit != Unit.None && weightSample.DisplayUnit != UnitDsm)
                    {
                        MeasurementUnitStatus = VerifyStatus.Fail;
                        State = DirectConnectMiraCalState.ServiceIssueFoundServiceActive;
                    }
                    else
                    {
                        MeasurementUnitStatus = VerifyStatus.Pass;
                        if (State != DirectConnectMiraCalState.ServiceStarted)
                        {
                            State = DirectConnectMiraCalState.ServiceStarted;
                        }
                    }
                }
            }
            else
            {
                // Only Connecting while the service is started counts as a disconnection here;
                // every other non-connected case leaves the state as it is.
                if (_core.CoreState == CoreState.Connecting && State == DirectConnectMiraCalState.ServiceStarted)
                {
                    Disconnected();
                }
            }
        }

        /// <summary>
        /// Verification states go to ServiceIssueFoundServiceInactive and every other state to
        /// ServiceIssueFoundServiceActive. Reconnect is requested so the loop publishes
        /// ConnectionRequiredEvent.
        /// </summary>
        protected void Disconnected()
        {
            ConnectionStatus = VerifyStatus.Fail;
            State = (State == DirectConnectMiraCalState.Verifying || State == DirectConnectMiraCalState.VerificationFailed || State == DirectConnectMiraCalState.AwaitingServiceStart) ? DirectConnectMiraCalState.ServiceIssueFoundServiceInactive: DirectConnectMiraCalState.ServiceIssueFoundServiceActive;
            AsyncReq = AsyncRequest.Reconnect;
        }
        #endregion Overrides
    }
}
