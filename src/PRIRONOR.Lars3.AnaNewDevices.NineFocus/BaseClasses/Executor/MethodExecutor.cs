/*
 * Runs a NineFocus test on the connected device and collects its result files. ExecuteMethod
 * checks the connection, cancels any earlier method, starts a record and a polling loop, starts
 * the device method named for the test type and subscribes to its state events.
 * Method_StateChanged turns device states into MethodExecutorState values. SUCCEEDED becomes
 * ReadingResultState, which the loop picks up to check the method error, pull every result file
 * into the certificate temp folder, evaluate the XML result into Result and ResultXml, and clean
 * up. MethodExecutorState, _method and _stopWorker are shared between the event handler, the loop
 * and Cancel/Cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor
{
    /// <summary>
    /// Class to execute the given method on the device
    /// </summary>
    public class MethodExecutor : ObservableObject, IMethodExecutor
    {
        /// <summary>
        /// Static logger shared by all instances; state transitions and pulled file names are
        /// written to it.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Handle to the running device method. It is set from ExecuteMethodAsync and cleared by
        /// CleanupMethod, which may run on the worker, so the worker re-checks it for null before
        /// each use.
        /// </summary>
        private IMethod _method;
        /// <summary>
        /// Ends the polling loop at its next condition check. StartBackgroundWorker resets it; the
        /// worker, CancelMethod, CleanupMethod and the ExecuteMethod catch set it.
        /// </summary>
        private bool _stopWorker;
        /// <summary>
        /// Last error text, taken from a caught exception or from the resource messages for
        /// unreadable or missing result files.
        /// </summary>
        private string _errorMessageFromDevice;

        private XmlHelper _xmlHelper;
        private ExecutorResult _result;
        /// <summary>
        /// Captured on each ExecuteMethod call. True evaluates the result with
        /// _xmlHelper.GetOverallResult; false uses
        /// NineFocusTableHelper.GetExecutorResultFromResultFile.
        /// </summary>
        private bool _newResult;

        /// <summary>
        /// Gets or sets test type
        /// </summary>
        public NineFocusTest TestType { get; set; }

        /// <summary>
        /// Gets path to result file
        /// </summary>
        public string ResultFilename { get; private set; }

        /// <summary>
        /// Gets error message from device
        /// </summary>
        public string ErrorMessageFromDevice => _errorMessageFromDevice;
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
                // The old value is read through the getter before assignment, so the log shows the
                // transition. There is no equality check, so repeated values are still logged and
                // announced.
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

            // Only this class or a subclass sets the result; every assignment raises
            // PropertyChanged.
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

            set
            {
                resultXml = value;
                this.RaisePropertyChanged(nameof(this.ResultXml));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodExecutor" /> class
        /// </summary>
        /// <param name="core">core object</param>
        /// <param name="deviceCommunication">provides the communication with the device</param>
        /// <param name="recordService">record service used to start/stop record</param>
        /// <param name="xmlHelper">helper to generate XML</param>
        public MethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, XmlHelper xmlHelper)
        {
            _core = core;
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;
            _xmlHelper = xmlHelper;
            // Set through the property so the initial state is logged and announced.
            this.MethodExecutorState = MethodExecutorState.InitializeState;
        }

        /// <summary>
        /// Executes a given method on the device
        /// </summary>
        /// <param name="testType">the given test</param>
        /// <param name="configFileFullPathList">configuration file list</param>
        /// <param name="cancellationToken">token to stop the execution</param>
        /// <param name="newResult">result based on microfluidics if true</param>
        public async Task ExecuteMethod(NineFocusTest testType, List<string> configFileFullPathList, CancellationToken cancellationToken, bool newResult = false)
        {
            // Cleared before the connection check so an earlier run's result never survives a new
            // call, even one that throws.
            this.Result = ExecutorResult.NoInfo;

            _newResult = newResult;

            // Outside the try block, so ConnectionRequiredException reaches the caller with the
            // state unchanged.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Shown while the connection check runs. An exception from PerformConnectionCheck also
            // escapes to the caller and leaves this state set.
            this.MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;

            await _deviceCommunication.PerformConnectionCheck(cancellationToken);

            // Cancels and cleans up any method left from a previous run before the handle is
            // replaced; with no handle it only logs.
            this.CancelMethod();

            try
            {
                _method = null;
                this.TestType = testType;

                _recordService.StartRecord(this.GetType().FullName);

                // The worker starts before the device method is requested. It stays idle while
                // _method is null or the state is not ReadingResultState.
                this.MethodExecutorState = MethodExecutorState.RunningState;
                this.StartBackgroundWorker(cancellationToken);

                // The device method name is looked up from NineFocusConstants.MethodName by test
                // type. A failing lookup or device call is handled by the catch below.
                _method = await _deviceCommunication.ExecuteMethodAsync(cancellationToken, NineFocusConstants.MethodName[testType], string.Empty);

                // Method_StateChanged now drives the worker through MethodExecutorState;
                // CleanupMethod removes this subscription.
                _method.RegisterEventHandler(this.Method_StateChanged);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                _errorMessageFromDevice = e.Message;
                // Stops the idle worker. The handler is removed only if the handle was obtained
                // before the failure, for example when registration itself threw.
                _stopWorker = true;
                _method?.DeregisterEventHandler(this.Method_StateChanged);

                // Exact text comparison. A device-reported failure gives ExecuteMethodErrorState,
                // and anything else gives ErrorState; both set a Failed result.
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
            this.CancelMethod();
        }

        private void CancelMethod()
        {
            Logger.Debug("Cancel started.");

            if (_method != null)
            {
                // Stops the polling loop before the device method is asked to cancel.
                _stopWorker = true;

                try
                {
                    Logger.Debug("_method.Cancel() started.");
                    _method.Cancel();
                    Logger.Debug("_method.Cancel() finished.");
                }
                catch
                {
                    Logger.Debug("_method.Cancel() error encountered!");
                }

                // Deregisters the handler, cleans up the device method and clears the handle.
                this.CleanupMethod();

                _method = null;
            }

            Logger.Debug("Cancel finished.");
        }

        /// <summary>
        /// Stop method
        /// </summary>
        public void Cleanup()
        {
            this.CleanupMethod();
        }

        private void CleanupMethod()
        {
            Logger.Debug("Cleanup started.");

            if (_method != null)
            {
                _stopWorker = true;

                // Removed before cleanup so the handler receives no more state events from this
                // handle.
                _method.DeregisterEventHandler(this.Method_StateChanged);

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

        /// <summary>
        /// Maps device states: RUNNING gives RunningState, and SUCCEEDED gives ReadingResultState,
        /// which starts the result reading. CANCELLED, FAILED, ERROR and any other state give
        /// MethodCancelledState. The worker ignores that state and keeps polling until it is
        /// stopped or cancelled.
        /// </summary>
        private void Method_StateChanged(object sender, MethodStateEventArgs e)
        {
            try
            {
                MethodState state = e.State;

                Logger.Debug($"Method state changed to: {e.State}");

                switch (state)
                {
                    case MethodState.RUNNING:

                        this.MethodExecutorState = MethodExecutorState.RunningState;
                        break;
                    case MethodState.SUCCEEDED:

                        this.MethodExecutorState = MethodExecutorState.ReadingResultState;
                        break;
                    case MethodState.CANCELLED:
                    case MethodState.FAILED:
                    case MethodState.ERROR:
                    default:

                        this.MethodExecutorState = MethodExecutorState.MethodCancelledState;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so they never reach the device method's
                // event source.
                Logger.Error(ex);
            }
        }

        private void StartBackgroundWorker(CancellationToken cancellationToken)
        {
            // Must be reset before the loop starts; a true value left from an earlier run would
            // end the new loop at its first check.
            _stopWorker = false;

            // Not awaited; the loop is queued on the thread pool with a 50 ms poll interval.
            this.BackgroundWorker(50, cancellationToken);
        }

        /// <summary>
        /// Executes backup for TACG and Proxima
        /// </summary>
        /// <param name="cancellationToken">torken to stop execution</param>
        /// <param name="fileName">file name</param>
        public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName)
        {
            // Prepares like ExecuteMethod but starts no worker. On success Result stays NoInfo and
            // the state stays RunningState; only failures change them.
            this.Result = ExecutorResult.NoInfo;
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            this.MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;

            await _deviceCommunication.PerformConnectionCheck(cancellationToken);

            // Cancels and cleans up any running method before the update starts.
            this.CancelMethod();

            try
            {
                _method = null;

                _recordService.StartRecord(this.GetType().FullName);

                this.MethodExecutorState = MethodExecutorState.RunningState;
                // The whole update is delegated to device communication. Its exceptions land in
                // the catch below with the same two-way message check as ExecuteMethod.
                await _deviceCommunication.StartSoftwareUpdate(cancellationToken, fileName);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                _errorMessageFromDevice = e.Message;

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

        private void BackgroundWorker(int milliseconds, CancellationToken cancellationToken)
        {
            // The task is not kept; its outcome is seen only through MethodExecutorState, Result,
            // ResultXml and ResultFilename.
            Task.Run(
                async () =>
                {
                    while (!cancellationToken.IsCancellationRequested && !_stopWorker)
                    {
                        // Declared outside the try block so the catch can log the file list; reset
                        // to null at the end of every iteration.
                        IMethodResult[] methodResults = null;
                        try
                        {
                            if (_method != null)
                            {
                                if (this.MethodExecutorState == MethodExecutorState.ReadingResultState)
                                {
                                    // Set first so result reading runs only once; the loop ends
                                    // after this iteration on every path.
                                    _stopWorker = true;
                                    await Task.Delay(1000, cancellationToken);
                                    // A method that reported SUCCEEDED but carries an error is
                                    // cleaned up and ends the loop with a Failed result and
                                    // MethodCancelledState.
                                    if (_method != null && _method.GetError() != MethodError.OK)
                                    {
                                        this.CleanupMethod();
                                        this.Result = ExecutorResult.Failed;
                                        this.MethodExecutorState = MethodExecutorState.MethodCancelledState;
                                        break;
                                    }

                                    IEnumerable<IMethodResult> results = null;
                                    if (_method != null)
                                    {
                                        // Both variables hold the same array. If cleanup cleared
                                        // _method after the check above, results stays null and
                                        // the NoResultFilesFound branch is taken.
                                        results = _method.GetResults().ToArray();
                                        methodResults = results.ToArray();
                                    }

                                    string tempFilePath = CommonBaseConstants.CertificateTempPath;
                                    if (!Directory.Exists(tempFilePath))
                                    {
                                        Directory.CreateDirectory(tempFilePath);
                                    }

                                    if (results != null)
                                    {
                                        Logger.Debug($"Total files: {methodResults.Length}");

                                        for (int i = 0; i < methodResults.Length; i++)
                                        {
                                            Logger.Debug(methodResults[i].FileName);
                                        }

                                        string fileNameWithResult = string.Empty;
                                        string resultFolderPath = tempFilePath;
                                        // Each file is saved under the test type name plus its own
                                        // extension. For example, StirrerTest with one file
                                        // "a.xml" gives temp\StirrerTest.xml; with "a.xml" and
                                        // "b.csv" it gives temp\StirrerTest\StirrerTest.xml and
                                        // temp\StirrerTest\StirrerTest.csv.
                                        for (int i = 0; i < methodResults.Length; i++)
                                        {
                                            string fileName = methodResults[i].FileName;
                                            string folderPath = tempFilePath;
                                            string resultFileName = TestType.ToString() + Path.GetExtension(fileName);
                                            if (methodResults.Length > 1)
                                            {
                                                folderPath = Path.Combine(tempFilePath, TestType.ToString());
                                            }

                                            // Any file whose device name contains ".xml" is the
                                            // result file. If several match, the last one wins,
                                            // and ResultFilename gets its local name.
                                            if (fileName.Contains(".xml"))
                                            {
                                                fileNameWithResult = resultFileName;
                                                resultFolderPath = folderPath;
                                                this.ResultFilename = resultFileName;
                                            }

                                            Logger.Debug("Filename from device: " + methodResults[i].FileName);
                                            Logger.Debug("Start pull " + methodResults[i].FileName);

                                            if (!Directory.Exists(folderPath))
                                            {
                                                Directory.CreateDirectory(folderPath);
                                            }

                                            // Each file is pulled from the device workspace by its
                                            // device name. Two files with the same extension get
                                            // the same local name, so the later pull replaces the
                                            // earlier one.
                                            await _deviceCommunication.PullFile(cancellationToken, DeviceFileSystem.WORKSPACE, results.ElementAt(i).FileName, Path.Combine(folderPath, resultFileName));
                                            Logger.Debug("Finish pull " + methodResults[i].FileName);
                                        }

                                        try
                                        {
                                            // Without an XML file nothing is evaluated. Result
                                            // stays NoInfo, and the check after this block reports
                                            // ErrorReadingResultFile.
                                            if (fileNameWithResult != string.Empty)
                                            {
                                                string resultFileFullPath = Path.Combine(resultFolderPath, fileNameWithResult);

                                                if (_newResult)
                                                {
                                                    Result = _xmlHelper.GetOverallResult(resultFileFullPath);
                                                }
                                                else
                                                {
                                                    Result = NineFocusTableHelper.GetExecutorResultFromResultFile(resultFileFullPath);
                                                }

                                                this.ResultXml = _xmlHelper.GetResultXml(resultFileFullPath);

                                                // Cleanup clears _method after a successful read.
                                                // The 500 ms wait follows before the state is set to
                                                // finished.
                                                this.CleanupMethod();

                                                await Task.Delay(500, cancellationToken);
                                            }
                                        }
                                        catch
                                        {
                                            // A failure while evaluating or loading the file logs
                                            // the device file names and ends the loop with
                                            // ReadingResultError.
                                            Logger.Debug("Contents of results");
                                            for (int i = 0; i < methodResults.Length; i++)
                                            {
                                                Logger.Debug(methodResults[i].FileName);
                                            }

                                            Logger.Debug("---End---");

                                            _errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
                                            this.Result = ExecutorResult.Failed;
                                            this.MethodExecutorState = MethodExecutorState.ReadingResultError;

                                            this.CleanupMethod();
                                            break;
                                        }

                                        // Catches both a missing XML file and an evaluator that
                                        // returned NoInfo; both count as failed runs.
                                        if (this.Result == ExecutorResult.NoInfo)
                                        {
                                            _errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
                                            this.Result = ExecutorResult.Failed;
                                            this.MethodExecutorState = MethodExecutorState.ErrorState;

                                            this.CleanupMethod();
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when _method was already null when the
                                        // results were requested.
                                        _errorMessageFromDevice = AquariusText.NoResultFilesFound;
                                        this.Result = ExecutorResult.Failed;
                                        this.MethodExecutorState = MethodExecutorState.ErrorState;

                                        this.CleanupMethod();
                                        break;
                                    }

                                    // Reached only with a Result other than NoInfo; the loop then
                                    // ends because _stopWorker is already true.
                                    this.MethodExecutorState = MethodExecutorState.MethodFinishedState;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any other exception, including cancellation of a delay or pull
                            // inside the try block, ends with ErrorState, a Failed result and the
                            // exception's message.
                            Logger.Debug($"last state = {this.MethodExecutorState}");
                            Logger.Error(exc);
                            if (methodResults != null)
                            {
                                Logger.Debug("Contents of results");
                                for (int x = 0; x < methodResults.Length; x++)
                                {
                                    Logger.Debug(methodResults[x].FileName);
                                }

                                Logger.Debug("---End---");
                            }
                            else
                            {
                                Logger.Debug("methodResults = null");
                            }

                            _errorMessageFromDevice = exc.Message;
                            this.MethodExecutorState = MethodExecutorState.ErrorState;
                            this.Result = ExecutorResult.Failed;
                        }

                        // Poll interval. A cancellation here throws out of the lambda and ends the
                        // task.
                        await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken);
                        methodResults = null;
                    }
                }, cancellationToken);
        }
    }
}
