/*
 * Simulates running a NineFocus test without sending anything to the device and reads a prepared
 * export file from the standard temp folder as the result. ExecuteMethod checks the connection,
 * starts a record and launches a polling loop on the thread pool. It then waits one second and
 * sets MethodExecutorState to ReadingResultState. The loop polls every 50 ms and acts only in that
 * state. It maps TestType to a fixed file name, evaluates the overall result and the result XML
 * from that file, and sets MethodFinishedState. MethodExecutorState is the signal shared between
 * the caller and the loop, and _stopWorker ends the loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor
{
    /// <summary>
    /// With this method executor, the user can select the test to excute, but this test will not execute on the device. The result will be read from the temporary folder
    /// </summary>
    public class DummyMethodExecutor : ObservableObject, IMethodExecutor
    {
        /// <summary>
        /// Static logger shared by all instances; the MethodExecutorState setter writes every state
        /// transition to it.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Method handle; ExecuteMethod clears it at the start of each run, and CleanupMethod
        /// releases it only when it is non-null.
        /// </summary>
        private IMethod _method;
        /// <summary>
        /// Ends the polling loop at its next condition check. StartBackgroundWorker resets it, and
        /// both the worker (once it starts reading a result) and CleanupMethod set it.
        /// </summary>
        private bool _stopWorker;
        /// <summary>
        /// Message of the last exception caught in ExecuteMethod, exposed read-only through
        /// ErrorMessageFromDevice.
        /// </summary>
        private string _errorMessageFromDevice;

        private XmlHelper _xmlHelper;
        private ExecutorResult _result;
        /// <summary>
        /// Captured on each ExecuteMethod call. The worker reads it to choose between
        /// _xmlHelper.GetOverallResult (true) and
        /// NineFocusTableHelper.GetExecutorResultFromResultFile (false).
        /// </summary>
        private bool _newResult;

        /// <summary>
        /// Gets or sets test type
        /// </summary>
        public NineFocusTest TestType { get; set; }

        /// <summary>
        /// Gets or sets path to result file
        /// </summary>
        public string ResultFilename { get; set; }

        /// <summary>
        /// Gets error message from device
        /// </summary>
        public string ErrorMessageFromDevice => _errorMessageFromDevice;
        /// <summary>
        /// The constructor assigns the same state again through the property so the initial value
        /// is logged and announced.
        /// </summary>
        private MethodExecutorState _methodExecutorState = MethodExecutorState.InitializeState;

        /// <summary>
        /// Gets or sets method executor state
        /// </summary>
        public MethodExecutorState MethodExecutorState
        {
            get
            {
                return _methodExecutorState;
            }

            set
            {
                // The getter is read before assignment, so the log shows the transition, for
                // example "RunningState to ReadingResultState". There is no equality check, so an
                // unchanged value still logs and raises PropertyChanged.
                Logger.Debug($"{nameof(MethodExecutorState)} changed from {this.MethodExecutorState} to {value}.");
                _methodExecutorState = value;
                this.RaisePropertyChanged(nameof(this.MethodExecutorState));
            }
        }

        /// <summary>
        /// Gets or sets executor result
        /// </summary>
        public ExecutorResult Result
        {
            get
            {
                return _result;
            }

            // Only this class or a subclass can set the result; each assignment raises
            // PropertyChanged so bound views refresh.
            protected set
            {
                _result = value;
                this.RaisePropertyChanged(nameof(this.Result));
            }
        }

        private XDocument resultXml;

        /// <summary>
        /// Gets or sets result in XML format
        /// </summary>
        public XDocument ResultXml
        {
            get
            {
                return resultXml;
            }

            // Each assignment raises PropertyChanged, including when the worker replaces the
            // document after reading a result file.
            set
            {
                resultXml = value;
                this.RaisePropertyChanged(nameof(this.ResultXml));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DummyMethodExecutor" /> class
        /// </summary>
        /// <param name="core">core object</param>
        /// <param name="recordService">record service used to start/stop record</param>
        /// <param name="xmlHelper">helper to generate XML</param>
        public DummyMethodExecutor(ICore core, IRecordService recordService, XmlHelper xmlHelper)
        {
            _core = core;
            _recordService = recordService;
            _xmlHelper = xmlHelper;
            // Goes through the property rather than the field, so the initial state is logged and
            // PropertyChanged fires once at construction.
            this.MethodExecutorState = MethodExecutorState.InitializeState;
        }

        /// <summary>
        /// Simulates the given test and reads its result from the temporary folder
        /// </summary>
        /// <param name="testType">the given test</param>
        /// <param name="configFileFullPathList">configuration file list</param>
        /// <param name="cancellationToken">token to stop the execution</param>
        /// <param name="newResult">result based on microfluidics if true</param>
        public async Task ExecuteMethod(NineFocusTest testType, List<string> configFileFullPathList, CancellationToken cancellationToken, bool newResult = false)
        {
            // The result is reset before the connection check, so a result from an earlier run is
            // cleared even when this call throws.
            this.Result = ExecutorResult.NoInfo;
            _newResult = newResult;

            // Outside the try block, so ConnectionRequiredException reaches the caller and
            // MethodExecutorState keeps its previous value.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            this.MethodExecutorState = MethodExecutorState.RunningState;

            try
            {
                _method = null;
                this.TestType = testType;

                // The record is started under this class's full type name.
                _recordService.StartRecord(this.GetType().FullName);

                this.MethodExecutorState = MethodExecutorState.RunningState;

                // Returns immediately; the polling loop runs on a thread-pool task and idles until
                // the state below becomes ReadingResultState.
                this.StartBackgroundWorker(cancellationToken);

                // Cancelling during this one-second wait throws a TaskCanceledException. The catch
                // below turns it into ErrorState with a Failed result, and ReadingResultState is
                // never reached.
                await Task.Delay(1000, cancellationToken);

                // This state change is the only trigger for the worker; within about 50 ms it
                // picks the state up and reads the result file.
                this.MethodExecutorState = MethodExecutorState.ReadingResultState;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                _errorMessageFromDevice = e.Message;

                // Exact text comparison. A device-reported failure gives ExecuteMethodErrorState,
                // and any other exception gives ErrorState; both end with a Failed result.
                if (e.Message == "The operation failed on the device".ToString())
                {
                    this.MethodExecutorState = MethodExecutorState.ExecuteMethodErrorState;
                    this.Result = ExecutorResult.Failed;

                    return;
                }

                this.MethodExecutorState = MethodExecutorState.ErrorState;
                this.Result = ExecutorResult.Failed;
            }
        }

        /// <summary>
        /// Cancels running method
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Stop method
        /// </summary>
        public void Cleanup()
        {
            // Public entry that delegates to CleanupMethod.
            this.CleanupMethod();
        }

        private void CleanupMethod()
        {
            Logger.Debug("Cleanup started.");

            // When no method handle is held, only the start and finish messages are logged.
            if (_method != null)
            {
                // Set before the handle's cleanup so the polling loop exits at its next condition
                // check.
                _stopWorker = true;

                try
                {
                    Logger.Debug("_method.Cleanup() started.");
                    _method.Cleanup();
                    Logger.Debug("_method.Cleanup() finished.");
                }
                catch
                {
                    Logger.Debug("_method.Cleanup() error encountered!");
                }

                _method = null;
            }

            Logger.Debug("Cleanup finished.");
        }

        private void StartBackgroundWorker(CancellationToken cancellationToken)
        {
            // Must be reset before the loop starts; a true value left over from an earlier run
            // would end the new loop at its first check.
            _stopWorker = false;

            // Not awaited; BackgroundWorker queues the loop with Task.Run and returns at once,
            // using a 50 ms poll interval.
            this.BackgroundWorker(50, cancellationToken);
        }

        /// <summary>
        /// Resets the result; no backup is executed
        /// </summary>
        /// <param name="cancellationToken">torken to stop execution</param>
        /// <param name="fileName">file name</param>
        public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName)
        {
            // Only resets the result. The state is not changed, no backup runs, and the completed
            // Task.FromResult makes the method finish synchronously.
            this.Result = ExecutorResult.NoInfo;
            await Task.FromResult(0);
        }

        private void BackgroundWorker(int milliseconds, CancellationToken cancellationToken)
        {
            // The task is not kept, so its outcome is seen only through MethodExecutorState,
            // Result and ResultXml.
            Task.Run(
                async () =>
                {
                    // Checked every poll interval. Cancellation or the stop flag ends the loop
                    // after the current iteration.
                    while (!cancellationToken.IsCancellationRequested && !_stopWorker)
                    {
                        try
                        {
                            // In every other state an iteration does nothing but wait for the next
                            // poll.
                            if (this.MethodExecutorState == MethodExecutorState.ReadingResultState)
                            {
                                // Set first so this block runs only once; the loop ends after this
                                // iteration whatever the outcome.
                                _stopWorker = true;

                                await Task.Delay(100, cancellationToken);

                                // The standard temp folder is created if missing before any file
                                // in it is read.
                                string tempFilePath = CommonBaseConstants.StdTempPath;
                                if (!Directory.Exists(tempFilePath))
                                {
                                    Directory.CreateDirectory(tempFilePath);
                                }

                                // An empty name means this test type has no prepared export file.
                                string fileNameFromStorage = string.Empty;

                                // Maps verification and calibration test types to fixed export
                                // file names. The listed plain tests and adjustments, and any
                                // unlisted value, leave the name empty.
                                switch (TestType)
                                {
                                    // Verification
                                    case NineFocusTest.SbDesNtc30kMaintenance:
                                        fileNameFromStorage = "export_Cond_ADB_NTC_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.SbDesConductivityMaintenance:
                                        fileNameFromStorage = "export_Cond_ADB_Resistance_FunctionTest.xml";
                                        break;

                                    case NineFocusTest.ExternalNtc30kMaintenance:
                                        fileNameFromStorage = "export_Cond_AMM_EXT_NTC_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.InternalNtc30kMaintenance:
                                        fileNameFromStorage = "export_Cond_AMM_INT_NTC_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.ConductivityMaintenance:
                                        fileNameFromStorage = "export_Cond_AMM_Resistance_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.SbDesPhRedoxMvMaintenance:
                                        fileNameFromStorage = "export_pH_ADB_mv_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.SbDesPhRedoxNtc30kMaintenance:
                                        fileNameFromStorage = "export_ph_ADB_NTC_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.AmmPhRedoxIonMvMaintenance:
                                        fileNameFromStorage = "export_pH_AMM_mv_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance:
                                        fileNameFromStorage = "export_ph_AMM_NTC_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance:
                                        fileNameFromStorage = "export_ph_AMM_PT_FunctionTest.xml";
                                        break;

                                    // Calibrations
                                    case NineFocusTest.AmmCondConductivityCalibration:
                                        fileNameFromStorage = "export_conductivity_resistor_calibration_AMM 1.xml";
                                        break;
                                    case NineFocusTest.AmmCondInternalNtc30kCalibration:
                                        fileNameFromStorage = "export_temperature_calibration_AMM_CondINT.xml";
                                        break;
                                    case NineFocusTest.AmmCondExternalNtc30kCalibration:
                                        fileNameFromStorage = "export_temperature_calibration_AMM_CondEXT.xml";
                                        break;

                                    case NineFocusTest.SbDesCondConductivityCalibration:
                                        fileNameFromStorage = "export_conductivity_resistor_calibration_ADB.xml";
                                        break;
                                    case NineFocusTest.SbDesCondNtc30kCalibration:
                                        fileNameFromStorage = "export_temperature_calibration_ADB_CondNTC.xml";
                                        break;

                                    case NineFocusTest.AmmPhRedoxIonPhMvCalibration:
                                        fileNameFromStorage = "export_pH_mv_calibration_AMM.xml";
                                        break;
                                    case NineFocusTest.AmmPhRedoxIonNtc30kCalibration:
                                        fileNameFromStorage = "export_temperature_calibration_AMM_pHNTC.xml";
                                        break;
                                    case NineFocusTest.AmmPhRedoxIonPt1000Calibration:
                                        fileNameFromStorage = "export_temperature_calibration_AMM_pHPT.xml";
                                        break;

                                    case NineFocusTest.SbDesPhRedoxPhMvCalibration:
                                        fileNameFromStorage = "export_pH_mv_calibration_ADB.xml";
                                        break;
                                    case NineFocusTest.SbDesPhRedoxNtc30kCalibration:
                                        fileNameFromStorage = "export_temperature_calibration_ADB_pHNTC.xml";
                                        break;
                                    case NineFocusTest.StirrerTest:
                                        fileNameFromStorage = "export_StirrerTest.xml";
                                        break;
                                    case NineFocusTest.PressureSensorTest:
                                        fileNameFromStorage = "export_PressureSensorTest.xml";
                                        break;
                                    case NineFocusTest.DoCapVerificationTest:
                                        fileNameFromStorage = "export_oDo_Sensor_Cap_FunctionTest.xml";
                                        break;
                                    case NineFocusTest.DmmDigitalInputTest:
                                    case NineFocusTest.PhMvTest:
                                    case NineFocusTest.Ntc30kTest:
                                    case NineFocusTest.Pt1000Test:
                                    case NineFocusTest.ConductivityTest:
                                    case NineFocusTest.USP645Test:
                                    case NineFocusTest.InternalNtc30kTest:
                                    case NineFocusTest.ExternalNtc30kTest:
                                    case NineFocusTest.SbPhRedoxMvTest:
                                    case NineFocusTest.SbPhRedoxNtc30kTest:
                                    case NineFocusTest.SbCondMvTest:
                                    case NineFocusTest.SbCondNtc30kTest:
                                    case NineFocusTest.PhMvAdjustment:
                                    case NineFocusTest.Ntc30kAdjustment:
                                    case NineFocusTest.InclNtc30kAdjustment:
                                    case NineFocusTest.ExternalNtc30kAdjustment:
                                    case NineFocusTest.Pt1000Adjustment:
                                    case NineFocusTest.PhNtc30kAdjustment:
                                    case NineFocusTest.SbDesPhRedoxMvAdjustment:
                                    case NineFocusTest.SbDesPhRedoxNtc30kAdjustment:
                                    case NineFocusTest.SbDesCondNtc30kAdjustment:
                                        break;
                                    default:
                                        break;
                                }

                                try
                                {
                                    // With an empty name, no file is read. Result stays NoInfo but
                                    // the state still becomes MethodFinishedState; for example,
                                    // TestType PhMvTest finishes with NoInfo and an unchanged
                                    // ResultXml.
                                    if (fileNameFromStorage != string.Empty)
                                    {
                                        // For example, TestType StirrerTest resolves to
                                        // export_StirrerTest.xml inside the standard temp folder.
                                        string resultFileFullPath = Path.Combine(tempFilePath, fileNameFromStorage);

                                        if (_newResult)
                                        {
                                            Result = _xmlHelper.GetOverallResult(resultFileFullPath);
                                        }
                                        else
                                        {
                                            Result = NineFocusTableHelper.GetExecutorResultFromResultFile(resultFileFullPath);
                                        }

                                        // The XML document is loaded from the same file after
                                        // Result is set.
                                        this.ResultXml = _xmlHelper.GetResultXml(resultFileFullPath);
                                    }
                                }
                                catch
                                {
                                    // This break leaves the while loop, not the switch. The state
                                    // stays ReadingResultState, and Result stays NoInfo or keeps
                                    // the value already set if only the XML load failed.
                                    break;
                                }

                                // Reached after a successful read or when no file name applies; it
                                // tells observers the run is over.
                                this.MethodExecutorState = MethodExecutorState.MethodFinishedState;
                            }
                        }
                        catch (Exception)
                        {
                            // Catches failures such as a cancelled 100 ms delay or a folder that
                            // cannot be created. Because _stopWorker is already true by then, the
                            // loop ends after this iteration.
                            this.MethodExecutorState = MethodExecutorState.ErrorState;
                            this.Result = ExecutorResult.Failed;
                        }

                        // Poll interval. A cancellation here throws out of the lambda and ends the
                        // task.
                        await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken);
                    }
                }, cancellationToken);
        }
    }
}
