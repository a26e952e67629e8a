using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// Calibrates the modules of the titrator under the control of a calibration program (MiraCal): while the
    /// activity is shown, its service (<see cref="DirectConnectBaseService"/>) answers the program through the
    /// direct connect server; the program orders the tests and collects their results. Finishing stops the
    /// service and records the tests that were run.
    /// </summary>
    public abstract class DirectConnectBaseActivity : BaseActivity
    {
        protected readonly IDirectConnectServerV2 _server;
        protected readonly IArmService _armService;
        protected readonly ICore _core;
        protected readonly IEventNotifier _eventNotifier;
        protected readonly IRecordService _recordService;

        /// <summary>The service of the calibration program, made by <see cref="InitializeService"/>.</summary>
        protected DirectConnectBaseService _service;

        private DirectConnectState _state = DirectConnectState.StartingService;
        private string _recordedOrder;

        protected DirectConnectBaseActivity(IDirectConnectServerV2 server, IArmService armService, ICore core, IDeviceCommunication deviceCommunication,
            IConnectedModuleManager moduleManager, ICalibrationToolsDataList calibrationToolsDataList, IEventNotifier eventNotifier, IRecordService recordService)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
            _armService = armService ?? throw new ArgumentNullException(nameof(armService));
            _core = core ?? throw new ArgumentNullException(nameof(core));
            DeviceCommunication = deviceCommunication ?? throw new ArgumentNullException(nameof(deviceCommunication));
            ModuleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
            CalibrationToolsDataList = calibrationToolsDataList ?? throw new ArgumentNullException(nameof(calibrationToolsDataList));
            _eventNotifier = eventNotifier ?? throw new ArgumentNullException(nameof(eventNotifier));
            _recordService = recordService ?? throw new ArgumentNullException(nameof(recordService));
        }

        public override string Name => LocalizationManager.Translate("Aquarius:DirectConnectTitle");

        protected IDeviceCommunication DeviceCommunication { get; }

        protected IConnectedModuleManager ModuleManager { get; }

        /// <summary>The calibration tools; the multimeter of the report is the selected one (else the first).</summary>
        public ICalibrationToolsDataList CalibrationToolsDataList { get; }

        /// <summary>The service the calibration program calls.</summary>
        public DirectConnectBaseService Service => _service;

        /// <summary>The tests run in this calibration: test, module serial number and result.</summary>
        public ObservableCollection<Tuple<AquariusTest, string, ExecutorResult>> TestsRun { get; } = new ObservableCollection<Tuple<AquariusTest, string, ExecutorResult>>();

        public DirectConnectState State
        {
            get { return _state; }
            protected set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>Needs the connection to the titrator.</summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            CalibrationToolsDataList.InitializeData();
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>Starts the service for the calibration program.</summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            if (_service == null)
            {
                State = DirectConnectState.StartingService;
                InitializeService(CancellationTokenSource.Token);
                _server.StartService(_service);
                State = DirectConnectState.WaitingForTestOrder;
            }
        }

        /// <summary>
        /// Makes <see cref="_service"/> (the derived activity, after calling this) and subscribes
        /// <see cref="_service_PropertyChanged"/> to it; an earlier service is stopped.
        /// </summary>
        protected virtual void InitializeService(CancellationToken cancellationToken)
        {
            StopService();
        }

        /// <summary>Follows the ordered test: running, and its result once it has ended.</summary>
        protected void _service_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != _service || State == DirectConnectState.Finished)
            {
                return;
            }
            State = _service.TestIsRunning ? DirectConnectState.RunningTest : DirectConnectState.WaitingForTestOrder;
            if (!_service.TestIsRunning && _service.Test.HasValue && _service.Module != null && IsEnd(_service.MethodExecutorState)
                && _recordedOrder != _service.TestOrderId + "/" + TestsRun.Count)
            {
                _recordedOrder = _service.TestOrderId + "/" + (TestsRun.Count + 1);
                TestsRun.Add(Tuple.Create(_service.Test.Value, _service.Module.SerialNumber, _service.Result));
            }
            RaisePropertyChanged(nameof(Service));
        }

        /// <summary>Stops the service and records the tests run; passed when every test passed.</summary>
        public void Finish()
        {
            StopService();
            State = DirectConnectState.Finished;

            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Aquarius:DirectConnectTitle" });
            foreach (var test in TestsRun)
            {
                formattedResult.AppendParameter(new TranslatableParameter { Key = EnumToTranslatableKey.GetKey(test.Item1), Value = test.Item2 + " " + test.Item3 });
            }
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();

            Result = TestsRun.Count == 0 ? ExecutorResult.NotAvailable
                : TestsRun.All(test => test.Item3 == ExecutorResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
            RaiseCompleted();
        }

        protected override Task OnCancelAsync()
        {
            StopService();
            return base.OnCancelAsync();
        }

        protected override void OnDeinitialize()
        {
            StopService();
            base.OnDeinitialize();
        }

        private void StopService()
        {
            if (_service != null)
            {
                _service.PropertyChanged -= _service_PropertyChanged;
                _server.StopService(_service);
                _service = null;
            }
        }

        private static bool IsEnd(MethodExecutorState state)
        {
            switch (state)
            {
                case MethodExecutorState.MethodFinishedState:
                case MethodExecutorState.MethodCancelledState:
                case MethodExecutorState.ErrorState:
                case MethodExecutorState.ReadingResultError:
                case MethodExecutorState.ExecuteMethodErrorState:
                case MethodExecutorState.StartMethodErrorState:
                    return true;
                default:
                    return false;
            }
        }
    }
}
