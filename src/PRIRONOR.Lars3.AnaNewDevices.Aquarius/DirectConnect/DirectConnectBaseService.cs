using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.DirectConnect.v1;
using PRIRONOR.Lars3.DirectConnect.v2;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// The service a calibration program (MiraCal) calls over direct connect to calibrate the modules of a
    /// titrator. The program identifies the titrator, sends a test order, and collects the result of the test
    /// once the titrator has run it. A test order is an XML document:
    /// <code>
    /// &lt;TestOrder ID="17" TestName="SANTidSeCePolC" ModuleSerialNumber="DS000001"&gt;
    ///   &lt;ConfigFile Name="limits.xml"&gt;&lt;pdk-db&gt;...&lt;/pdk-db&gt;&lt;/ConfigFile&gt;
    /// &lt;/TestOrder&gt;
    /// </code>
    /// TestName is the method name of the test (see <see cref="AquariusConstants.MethodName"/>); the module
    /// serial number is optional (else the first connected module of the test's module type); the config files
    /// are optional and are sent to the titrator before the module's own test settings. The replies carry a
    /// status code: <see cref="StatusOk"/>, or a refused request faults with one of the error codes.
    /// </summary>
    public abstract class DirectConnectBaseService : ObservableObject, IDirectConnectServiceV2
    {
        public const string StatusOk = "0";
        /// <summary>The results were asked for while the test still runs (a reply, not a fault).</summary>
        public const string StatusTestRunning = "1354";
        public const string ErrorNotConnected = "1100";
        public const string ErrorGeneral = "1500";
        public const string ErrorConfiguration = "1370";
        public const string ErrorTestOrder = "1353";
        public const string ErrorTestResults = "1355";
        public const string ErrorDiscardTestOrder = "1356";

        protected readonly ICore _core;
        protected readonly IDeviceCommunication _deviceCommunication;
        protected readonly IAquariusBaseModuleManager _moduleManager;
        protected readonly ICalibrationToolsDataList _calibrationToolsDataList;
        protected readonly CancellationToken _cancellationToken;

        /// <summary>The executor of the test ordered last (set by <see cref="ExecuteMethod"/>).</summary>
        protected IDirectConnectMethodExecutorBase _directConnectMethodExecutor;

        private bool _requestInProgress;
        private string _deviceHashcode = string.Empty;

        protected DirectConnectBaseService(ICore core, IDeviceCommunication deviceCommunication, IAquariusBaseModuleManager moduleManager,
            ICalibrationToolsDataList calibrationToolsDataList, CancellationToken cancellationToken)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _deviceCommunication = deviceCommunication ?? throw new ArgumentNullException(nameof(deviceCommunication));
            _moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
            _calibrationToolsDataList = calibrationToolsDataList ?? throw new ArgumentNullException(nameof(calibrationToolsDataList));
            _cancellationToken = cancellationToken;
            Requests = new ObservableCollection<DirectConnectRequest>();
        }

        /// <summary>The requests of the calibration program, with their outcome (shown by the activity).</summary>
        public ObservableCollection<DirectConnectRequest> Requests { get; }

        public bool RequestInProgress
        {
            get { return _requestInProgress; }
            protected set
            {
                if (_requestInProgress != value)
                {
                    _requestInProgress = value;
                    RaisePropertyChanged(nameof(RequestInProgress));
                }
            }
        }

        /// <summary>Why the last refused request was refused.</summary>
        public Exception LastError { get; private set; }

        /// <summary>The ID of the test order running or run last; empty before the first order.</summary>
        public string TestOrderId { get; private set; } = string.Empty;

        /// <summary>The test ordered last.</summary>
        public AquariusTest? Test { get; private set; }

        /// <summary>The module the test ordered last runs on.</summary>
        public IModuleData Module { get; private set; }

        /// <summary>The state of the executor of the test ordered last.</summary>
        public MethodExecutorState MethodExecutorState =>
            _directConnectMethodExecutor?.MethodExecutorState ?? MethodExecutorState.ReadyState;

        /// <summary>The result of the test ordered last.</summary>
        public ExecutorResult Result => _directConnectMethodExecutor?.Result ?? ExecutorResult.NotAvailable;

        /// <summary>Whether the test ordered last is still being prepared, run or read back.</summary>
        public bool TestIsRunning
        {
            get
            {
                switch (MethodExecutorState)
                {
                    case MethodExecutorState.PreparingDeviceBeforeExecuting:
                    case MethodExecutorState.OpenAndSendConfigFileState:
                    case MethodExecutorState.RunningState:
                    case MethodExecutorState.ReadingResultState:
                        return _directConnectMethodExecutor != null;
                    default:
                        return false;
                }
            }
        }

        /// <summary>Maps the method name of a test order to the test and the module type it tests.</summary>
        protected abstract bool GetTestandModuleType(string testName, out AquariusTest aquariusTest, out ModuleType moduleType);

        /// <summary>
        /// Starts the test on the module with its executor: sets <see cref="_directConnectMethodExecutor"/> and
        /// subscribes <see cref="DirectConnectMethodExecutor_PropertyChanged"/> to it.
        /// </summary>
        protected abstract Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken);

        /// <summary>The manufacturer the titrator is reported with.</summary>
        protected virtual string Manufacturer => "PRIRONOR";

        public virtual async Task<ConnectedDeviceObject> GetConnectedDeviceObject()
        {
            return await Serve(RequestedService.ConnectDevice, ErrorNotConnected, async () =>
            {
                var serialNumber = Convert.ToString(await _deviceCommunication.GetProperty(_cancellationToken, AquariusConstants.MainDeviceSerialNumberPropertyAddress), CultureInfo.InvariantCulture);
                var modelName = Convert.ToString(await _deviceCommunication.GetProperty(_cancellationToken, AquariusConstants.MainDeviceInstrumentTypePropertyAddress), CultureInfo.InvariantCulture);
                _deviceHashcode = GetSHA256Value(modelName + serialNumber + Manufacturer);
                return new ConnectedDeviceObject
                {
                    DeviceHashcode = _deviceHashcode,
                    SerialNumber = serialNumber,
                    Manufacturer = Manufacturer,
                    ModelName = modelName,
                    UnitOfMeasure = string.Empty
                };
            });
        }

        /// <summary>A titrator has no test load configuration.</summary>
        public virtual Task<MiracalMessageReply> GetTestLoadConfiguration(MiracalConfigParam configurationObject)
        {
            return Refuse<MiracalMessageReply>(RequestedService.TestLoadConfiguration, ErrorConfiguration);
        }

        /// <summary>A titrator has no electrical configuration.</summary>
        public virtual Task<MiracalMessageReply> GetElectricalConfiguration(MiracalConfigParam configurationObject)
        {
            return Refuse<MiracalMessageReply>(RequestedService.ElectricalConfiguration, ErrorConfiguration);
        }

        /// <summary>
        /// Starts the ordered test; refused while a test runs, for a test the titrator does not know and when no
        /// module of the test's type is connected.
        /// </summary>
        public virtual async Task<TestOrderMessageReply> SendTestOrder(TestOrderMessage testOrder)
        {
            return await Serve(RequestedService.OrderDownload, ErrorTestOrder, async () =>
            {
                if (TestIsRunning)
                {
                    throw Refusal(ErrorTestOrder, "a test is running");
                }

                var order = XDocument.Load(testOrder?.TestOrderStream ?? throw Refusal(ErrorTestOrder, "the order is empty")).Root;
                var testName = (string)order?.Attribute("TestName");
                if (string.IsNullOrEmpty(testName) || !GetTestandModuleType(testName, out var test, out var moduleType))
                {
                    throw Refusal(ErrorTestOrder, "the titrator has no such test");
                }

                await _moduleManager.Initialize(_cancellationToken);
                var modules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(moduleType, _cancellationToken);
                var serialNumber = (string)order.Attribute("ModuleSerialNumber");
                var module = string.IsNullOrEmpty(serialNumber) ? modules.FirstOrDefault() : modules.FirstOrDefault(m => m.SerialNumber == serialNumber);
                if (module == null)
                {
                    throw Refusal(ErrorTestOrder, "no such module is connected");
                }

                SaveCalibrationTools(test);
                var configFiles = SaveConfigFiles(order);
                var settings = _moduleManager.GetModuleTestSettings(test, module.SerialNumber);
                if (settings != null)
                {
                    configFiles.AddRange(settings.CreateConfigFilesAndGetFileNames());
                }

                TestOrderId = (string)order.Attribute("ID") ?? string.Empty;
                Test = test;
                Module = module;
                RaisePropertyChanged(nameof(TestOrderId));
                RaisePropertyChanged(nameof(Test));
                RaisePropertyChanged(nameof(Module));

                await ExecuteMethod(test, configFiles, module, _cancellationToken);
                return new TestOrderMessageReply { replyObject = Header(StatusOk) };
            });
        }

        /// <summary>Cancels the test ordered last (the order carries no ID).</summary>
        public virtual async Task<MiracalMessageReply> DiscardTestOrder(SingleStringParam testOrder)
        {
            return await Serve(RequestedService.TestOrderCancel, ErrorDiscardTestOrder, () =>
            {
                if (_directConnectMethodExecutor == null)
                {
                    throw Refusal(ErrorDiscardTestOrder, "no test was ordered");
                }
                _directConnectMethodExecutor.Cancel();
                return Task.FromResult(new MiracalMessageReply { Header = Header(StatusOk) });
            });
        }

        /// <summary>
        /// The result file of the ordered test as the data stream; <see cref="StatusTestRunning"/> without data
        /// while the test still runs. Refused for another order ID and for a test that ended without result.
        /// </summary>
        public virtual async Task<MiracalMessageReply> GetTestResults(MiracalTestResultMessageInput testResult)
        {
            return await Serve(RequestedService.TestResults, ErrorTestResults, async () =>
            {
                if (_directConnectMethodExecutor == null || (testResult?.TestOrderID ?? string.Empty) != TestOrderId)
                {
                    throw Refusal(ErrorTestResults, "no such test order");
                }
                if (TestIsRunning)
                {
                    return new MiracalMessageReply { Header = Header(StatusTestRunning) };
                }

                var lines = await _directConnectMethodExecutor.GetTestResults(_cancellationToken);
                if (lines.Count == 0)
                {
                    throw Refusal(ErrorTestResults, "the test gave no result");
                }
                var data = Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, lines));
                return new MiracalMessageReply { Header = Header(StatusOk), DataStream = new MemoryStream(data) };
            });
        }

        /// <summary>Checks the link to the titrator; the answer is the state of the ordered test.</summary>
        public virtual async Task<PingReplyObject> Ping()
        {
            return await Serve(RequestedService.CheckStatus, ErrorNotConnected, async () =>
            {
                await _deviceCommunication.PerformConnectionCheck(_cancellationToken);
                return new PingReplyObject { Command = "Ping", Answer = MethodExecutorState.ToString() };
            });
        }

        /// <summary>Forwards the state of the executor, so the activity shows the progress of the test.</summary>
        protected void DirectConnectMethodExecutor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != _directConnectMethodExecutor)
            {
                return;
            }
            RaisePropertyChanged(e.PropertyName);
            RaisePropertyChanged(nameof(MethodExecutorState));
            RaisePropertyChanged(nameof(TestIsRunning));
            RaisePropertyChanged(nameof(Result));
        }

        /// <summary>
        /// Writes the input file of the calibration tools the test measures with, as the calibration activities
        /// do (the module's test settings read it): the selected multimeter and resistor adapter box, else the
        /// first ones of the tool files. An order whose tools are missing is refused.
        /// </summary>
        protected virtual void SaveCalibrationTools(AquariusTest test)
        {
            GenericRecord input;
            string fileName;
            switch (test)
            {
                case AquariusTest.CalibrateDSens:
                case AquariusTest.DSensCalibration:
                    input = new DSensCalibrationInputRecord
                    {
                        MultiMeterDataRecord = MultiMeter.GetMultiMeterDataRecord(),
                        ResistorBoxDataRecord = ResistorBox.GetResistorBoxDataRecord()
                    };
                    fileName = AquariusConstants.DSensCalibrationInputFileName;
                    break;
                case AquariusTest.CalibrateGeneratorInterface:
                case AquariusTest.GeneratorInterfaceCalibration:
                    input = new GeneratorInterfaceCalibrationInputRecord { MultiMeterDataRecord = MultiMeter.GetMultiMeterDataRecord() };
                    fileName = AquariusConstants.GeneratorInterfaceCalibrationInputFileName;
                    break;
                default:
                    return;
            }
            PdkDbUtility.SavePdkDb(new pdkdb { resources = new object[] { input } }, Path.Combine(CommonBaseConstants.CertificateExportStoragePath, fileName));
        }

        /// <summary>The multimeter of the calibration: the selected one, else the first.</summary>
        protected MultiMeterData MultiMeter =>
            _calibrationToolsDataList.MultiMeterDataList.GetSelectedMultiMeter() ?? _calibrationToolsDataList.MultiMeterDataList.List.FirstOrDefault()
            ?? throw Refusal(ErrorTestOrder, "no multimeter in the calibration tools");

        /// <summary>The resistor adapter box of the calibration: the selected one, else the first.</summary>
        protected ResistorBoxData ResistorBox =>
            _calibrationToolsDataList.ResistorBoxDataList.GetSelectedResistorBox() ?? _calibrationToolsDataList.ResistorBoxDataList.List.FirstOrDefault()
            ?? throw Refusal(ErrorTestOrder, "no resistor adapter box in the calibration tools");

        /// <summary>The config files of the order, saved to files sent to the titrator under their names.</summary>
        private List<string> SaveConfigFiles(XElement order)
        {
            var files = new List<string>();
            var folder = Directory.CreateDirectory(Path.Combine(CommonBaseConstants.CertificateExportStoragePath, "DirectConnect")).FullName;
            foreach (var configFile in order.Elements("ConfigFile"))
            {
                var name = Path.GetFileName((string)configFile.Attribute("Name") ?? string.Empty);
                var content = configFile.Elements().FirstOrDefault();
                if (string.IsNullOrEmpty(name) || content == null)
                {
                    throw Refusal(ErrorTestOrder, "a config file without name or content");
                }
                var path = Path.Combine(folder, name);
                new XDocument(content).Save(path);
                files.Add(path);
            }
            return files;
        }

        private MiracalReplyHeader Header(string statusCode)
        {
            return new MiracalReplyHeader
            {
                DeviceHashcode = _deviceHashcode,
                TimeStamp = DateTime.Now.ToString("o", CultureInfo.InvariantCulture),
                StatusCode = statusCode
            };
        }

        /// <summary>
        /// Serves a request and lists it: a fault is passed on, the titrator's not answering faults with the
        /// error code of the request (<see cref="ErrorNotConnected"/> when the link is lost).
        /// </summary>
        private async Task<T> Serve<T>(RequestedService requestedService, string errorCode, Func<Task<T>> serve)
        {
            RequestInProgress = true;
            try
            {
                var answer = await serve();
                Requests.Add(new DirectConnectRequest(DateTime.Now, requestedService, true));
                return answer;
            }
            catch (FaultException)
            {
                Requests.Add(new DirectConnectRequest(DateTime.Now, requestedService, false));
                throw;
            }
            catch (ConnectionRequiredException exception)
            {
                LastError = exception;
                Requests.Add(new DirectConnectRequest(DateTime.Now, requestedService, false));
                throw new FaultException(ErrorNotConnected);
            }
            catch (Exception exception)
            {
                LastError = exception;
                Requests.Add(new DirectConnectRequest(DateTime.Now, requestedService, false));
                throw new FaultException(errorCode);
            }
            finally
            {
                RequestInProgress = false;
            }
        }

        /// <summary>The fault refusing a request, with the reason kept in <see cref="LastError"/>.</summary>
        protected FaultException Refusal(string errorCode, string reason)
        {
            LastError = new InvalidOperationException("Refused (" + errorCode + "): " + reason);
            return new FaultException(errorCode);
        }

        private Task<T> Refuse<T>(RequestedService requestedService, string errorCode)
        {
            Requests.Add(new DirectConnectRequest(DateTime.Now, requestedService, false));
            return Task.FromException<T>(new FaultException(errorCode));
        }

        private static string GetSHA256Value(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
        }
    }

    /// <summary>The services a calibration program requests.</summary>
    public enum RequestedService
    {
        ConnectDevice,
        TestLoadConfiguration,
        ElectricalConfiguration,
        OrderDownload,
        TestOrderCancel,
        TestResults,
        CheckStatus
    }

    /// <summary>A request of the calibration program and whether it was served.</summary>
    public class DirectConnectRequest
    {
        public DirectConnectRequest(DateTime time, RequestedService service, bool served)
        {
            Time = time;
            Service = service;
            Served = served;
        }

        public DateTime Time { get; }

        public RequestedService Service { get; }

        public bool Served { get; }
    }
}
