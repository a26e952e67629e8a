/*
 * Runs one device test, or a software update, on a connected device and turns what the device
 * returns into a Result and a MethodExecutorState the UI can observe. ExecuteMethod cancels any
 * earlier run, starts a polling loop on a thread-pool task, launches the device method and
 * registers Method_StateChanged for its events. Those events move the state from RunningState to
 * ReadingResultState. The loop answers that state once: it pulls the result files into the
 * certificate temp folder and judges them, several files through GenerateResultData and a single
 * file through CellulaTableHelper. The event handler, the loop and callers share _method,
 * _stopWorker, Result and the state. CleanupMethod ends a run by deregistering the handler and
 * clearing _method.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Prism.Logging;
using ServiceInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor
{
    public class MethodExecutor : ObservableObject, IMethodExecutor
    {
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Device method of the current run, or null when none is active. The loop skips its work
        /// while this is null. CancelMethod and CleanupMethod set it back to null.
        /// </summary>
        private IMethod _method;
        /// <summary>
        /// Stop flag for the polling loop. StartBackgroundWorker clears it. It is set on a launch
        /// failure, on cancel or cleanup, and on entering ReadingResultState, so results are read
        /// once per run.
        /// </summary>
        private bool _stopWorker;
        private string _errorMessageFromDevice;

        private MethodExecutorState _methodExecutorState = MethodExecutorState.InitializeState;
        private ExecutorResult _result;
        /// <summary>
        /// Path given to CellulaTableHelper: the result folder when several files were pulled, or
        /// the single file's full path when only one was.
        /// </summary>
        private string actTestResultPath = "";
        /// <summary>
        /// Folder GenerateResultData loads the slide files from. It is set during the loop's pull
        /// step and is meaningful only after it.
        /// </summary>
        private string PerformanceTestPath = "";
        public CellulaTest TestType { get; private set; }
        public string ResultFilename { get; private set; }
        public string ErrorMessageFromDevice { get { return _errorMessageFromDevice; } }
        public MethodExecutorState MethodExecutorState
        {
            get
            {
                return _methodExecutorState;
            }
            // Every assignment logs the old and new value and raises the change event, even when
            // the value stays the same.
            set
            {
                Logger.Debug(string.Format("MethodExecutorState changed from {0} to {1}.", MethodExecutorState, value));
                _methodExecutorState = value;
                RaisePropertyChanged(nameof(MethodExecutorState));
            }
        }

        public ExecutorResult Result
        {
            get
            {
                return _result;
            }
            private set
            {
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }

        /// <summary>
        /// Expected test_name values, picked by (int)TestType: entry 0 is for Concentration_1_Test,
        /// entry 1 for Concentration_2_Test and entry 2 for Concentration_3_Test.
        /// </summary>
        private List<string> TestSlideName = new List<string>
        {
            "PV_Test_Slide_1E5",
            "PV_Test_Slide_1E6",
            "PV_Test_Slide_5E6"
        };
        /// <summary>
        /// Cleared and refilled by EvaluateMainResult on each multi-file run.
        /// </summary>
        public ObservableCollection<PerformanceTests.TestWithSlides.ISlideTestResults> SlideTestResultsCollection { get; set; } =
            new ObservableCollection<PerformanceTests.TestWithSlides.ISlideTestResults>();

        public ObservableCollection<PerformanceTests.TestWithSlides.ISlideTestData> SlideTestDataCollection { get; set; } =
            new ObservableCollection<PerformanceTests.TestWithSlides.ISlideTestData>();

        public MethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
        {
            _core = core;
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;

            // Assigned through the property, so the initial state is logged and announced like any
            // later change.
            MethodExecutorState = MethodExecutorState.InitializeState;
        }
        /// <summary>
        /// Starts a test and returns as soon as the device method is running and its handler is
        /// registered. The verdict comes later from Method_StateChanged and the polling loop.
        /// Launch failures are not rethrown: they record the device's message, set an error state
        /// and Failed, and stop the loop. Only a disconnected core throws, before anything except
        /// Result has changed.
        /// </summary>
        public async Task ExecuteMethod(CellulaTest testType, List<string> configFileFullPathList, CancellationToken cancellationToken)
        {
            // Reset first because the loop reads NotAvailable as "no verdict yet" when it decides
            // whether to read the result file.
            Result = ExecutorResult.NotAvailable;

            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;
            await _deviceCommunication.PerformConnectionCheck(cancellationToken);

            // Cancels and cleans up any method left from an earlier call before _method is
            // replaced, so that method's handler and events cannot change this run's state.
            CancelMethod();

            try
            {
                _method = null;
                TestType = testType;
                _recordService.StartRecord(GetType().FullName);

                MethodExecutorState = MethodExecutorState.InitializeState;
                // The loop starts before the method exists; it does nothing while _method is null,
                // so it first acts after the assignment below.
                StartBackgroundWorker(cancellationToken);
                _method = await _deviceCommunication.ExecuteMethodAsync(cancellationToken, CellulaConstants.MethodName[testType], string.Empty);
                // The handler is registered only after the method is returned, so any state change
                // before this point is not seen.
                _method.RegisterEventHandler(Method_StateChanged);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                _errorMessageFromDevice = ex.Message;
                _stopWorker = true;
                // Only this exact message text selects ExecuteMethodErrorState. Every other
                // exception leads to ErrorState, and both report Failed. The finally block still
                // runs after this return.
                if (ex.Message == "The operation failed on the device")
                {
                    MethodExecutorState = MethodExecutorState.ExecuteMethodErrorState;
                    Result = ExecutorResult.Failed;
                    return;
                }
                MethodExecutorState = MethodExecutorState.ErrorState;
                Result = ExecutorResult.Failed;
            }
            finally
            {
                // The run's record tells only that the test was started; the activity records the
                // results, so this record must not stay open around it.
                _recordService.FinishRecord(EnumToTranslatableKey.GetKey(testType));
            }
        }

        /// <summary>
        /// Uses the same launch steps as ExecuteMethod but without the polling loop or an event
        /// handler. The state is set to RunningState directly, and the call completes when the
        /// device update call does. On success neither the state nor Result changes again, so
        /// Result stays NotAvailable. Failures map to the same two error states as in
        /// ExecuteMethod.
        /// </summary>
        public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName)
        {
            Result = ExecutorResult.NotAvailable;

            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;
            await _deviceCommunication.PerformConnectionCheck(cancellationToken);

            CancelMethod();

            try
            {
                _method = null;
                _recordService.StartRecord(GetType().FullName);

                MethodExecutorState = MethodExecutorState.RunningState;
                await _deviceCommunication.StartSoftwareUpdate(cancellationToken, fileName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                _errorMessageFromDevice = ex.Message;
                if (ex.Message == "The operation failed on the device")
                {
                    MethodExecutorState = MethodExecutorState.ExecuteMethodErrorState;
                    Result = ExecutorResult.Failed;
                    return;
                }
                MethodExecutorState = MethodExecutorState.ErrorState;
                Result = ExecutorResult.Failed;
            }
            finally
            {
                _recordService.FinishRecord();
            }
        }

        public void Cancel()
        {
            CancelMethod();
        }

        /// <summary>
        /// When no method is active it only logs. Otherwise it stops the loop and asks the device
        /// to cancel, swallowing any error from that request so the cleanup below still runs and
        /// the handler is still deregistered.
        /// </summary>
        private void CancelMethod()
        {
            Logger.Debug("Cancel started.");

            if (_method != null)
            {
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

                CleanupMethod();
                _method = null;
            }

            Logger.Debug("Cancel finished.");
        }
        public void Cleanup()
        {
            CleanupMethod();
        }

        /// <summary>
        /// Deregisters the handler before asking the device to clean up, so no late state event can
        /// change the executor during teardown. Device errors are logged and swallowed. Clearing
        /// _method makes the loop and any later cancel or cleanup call do nothing.
        /// </summary>
        private void CleanupMethod()
        {
            Logger.Debug("Cleanup started.");

            if (_method != null)
            {
                _stopWorker = true;

                _method.DeregisterEventHandler(Method_StateChanged);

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
        /// Maps device method states to executor states. It runs on whichever thread raises the
        /// event and catches its own exceptions so none reach the event source. In a typical run,
        /// Executing sets RunningState, then Preparing moves RunningState to ReadingResultState,
        /// which the loop picks up.
        /// </summary>
        private void Method_StateChanged(object sender, MethodStateEventArgs e)
        {
            try
            {
                var methodState = e.State;

                Logger.Debug(string.Format("Method state changed to: {0}", e.State));

                switch (methodState)
                {
                    case MethodState.Executing:
                        MethodExecutorState = MethodExecutorState.RunningState;
                        break;
                    case MethodState.Preparing:
                        {
                            // Preparing counts as the end of execution only after RunningState was
                            // reached. A Preparing event that arrives earlier leaves the state
                            // unchanged.
                            if (MethodExecutorState == MethodExecutorState.RunningState)
                            {
                                MethodExecutorState = MethodExecutorState.ReadingResultState;
                            }
                        }
                        break;
                    case MethodState.Idle:
                        {
                            // for no command tests the state idle need to be evaluated
                            if (TestType == CellulaTest.WiFiModuleCheck ||
                                TestType == CellulaTest.BatteryStateReadout ||
                                TestType == CellulaTest.FanCheck ||
                                TestType == CellulaTest.MicroscopeSensorCheck ||
                                TestType == CellulaTest.LightSourceCheck ||
                                TestType == CellulaTest.MicroscopeSensorCleanlinessCheck)
                            {
                                // Lets a later Preparing event move these tests on to
                                // ReadingResultState, because that transition requires
                                // RunningState.
                                MethodExecutorState = MethodExecutorState.RunningState;
                            }
                            else if (MethodExecutorState == MethodExecutorState.RunningState)
                            {
                                // For the remaining tests, Idle while running means the method
                                // stopped without passing through Preparing, so the run is treated
                                // as cancelled.
                                MethodExecutorState = MethodExecutorState.MethodCancelledState;
                            }
                            break;
                        }
                    // Any other device state ends the run as cancelled, and the loop then cleans
                    // up.
                    default:
                        MethodExecutorState = MethodExecutorState.MethodCancelledState;
                        break;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// The stop flag is cleared before starting, or the loop condition would end the loop at
        /// once. BackgroundWorker returns without waiting and polls every 50 ms.
        /// </summary>
        private void StartBackgroundWorker(CancellationToken cancellationToken)
        {
            _stopWorker = false;
            BackgroundWorker(50, cancellationToken);
        }


        /// <summary>
        /// Loads an XML file with DTD validation. A validation failure returns null instead of
        /// throwing, while other errors, such as a missing or malformed file, propagate. A null
        /// document makes GenerateResultData throw at its first lookup, and EvaluateMainResult
        /// catches that.
        /// </summary>
        private XmlDocument LoadAndValidate(string fileName)
        {
            // Configure the XmlReader settings for validation
            var settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.ValidationType = ValidationType.DTD;

            // Create the XmlReader
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                try
                {
                    // Load the document and perform validation
                    XmlDocument document = new XmlDocument();
                    document.Load(reader);
                    return document;
                }
                catch (XmlSchemaException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Empties both collections before refilling, so they hold only this run's entries. Any
        /// exception from GenerateResultData becomes MethodCancelledState. The loop's later checks
        /// in the same pass still run and can set another state.
        /// </summary>
        private void EvaluateMainResult()
        {
            var settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            SlideTestDataCollection.Clear();
            SlideTestResultsCollection.Clear();

            try
            {
                GenerateResultData();
            }

            catch (Exception)
            {
                MethodExecutorState = MethodExecutorState.MethodCancelledState;
            }
        }

        /// <summary>
        /// Reads SANCACDPVKSlide_0.xml to SANCACDPVKSlide_5.xml from PerformanceTestPath. It builds
        /// one results entry per file and takes slide data from file 0 only. Each file contributes
        /// its overall_status and up to two test_name values. Example: six files, each with status
        /// 1 and every test_name equal to the expected slide name, give Passed. If one file lacks
        /// overall_status, five statuses against six entries give Failed.
        /// </summary>
        private void  GenerateResultData()
        {
            List<string> overallStatus = new List<string>();
            List<string> testNameList = new List<string>();

            for (int i = 0; i < 6; i++)
            {
                PerformanceTests.TestWithSlides.ISlideTestData slideTestData = new PerformanceTests.TestWithSlides.SlideTestData();
                PerformanceTests.TestWithSlides.ISlideTestResults testResults = new PerformanceTests.TestWithSlides.SlideTestResults();
                string subRun = Path.Combine(PerformanceTestPath, "SANCACDPVKSlide_" + i + ".xml");
                XmlDocument doc = LoadAndValidate(subRun);

                // Status 1 means passed and any other text means failed. A file without this node
                // adds no status, which later fails the count check.
                XmlNode status = doc.SelectSingleNode("//param[@name='overall_status']");
                testResults.Repetition = (i + 1).ToString();
                if (status != null)
                {
                    overallStatus.Add(status.InnerText);
                    testResults.OverallStateString = status.InnerText == "1" ? CellulaText.Passed : CellulaText.Failed;
                    testResults.OverallState = status.InnerText == "1" ? true : false;
                }
                // A failure in this block marks the run cancelled but does not stop the loop. The
                // partly filled entries are still added below, and the next file is read.
                try
                {
                    // SelectNodes returns an empty list rather than null when nothing matches.
                    // XmlNodeList's indexer returns null past the end, so a file with fewer than
                    // three matching params throws at InnerText and lands in the catch below.
                    XmlNodeList paramList = doc.SelectNodes("/pdk-db/resources/record/param-list/param/item/record/param-list/param");
                    if (paramList != null)
                    {

                        // The param's text is JSON. Converting it to XML lets the same XPath
                        // lookups serve both forms.
                        XmlDocument innerXml = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(paramList[1].InnerText);
                        XmlNode testNode = innerXml?.SelectSingleNode("//test_name");
                        if (testNode != null)
                        {
                            testNameList.Add(testNode.InnerText);
                            slideTestData.Id = testNode.InnerText;
                        }

                        // The second param can overwrite the Id taken from the first. Every later
                        // field is read from this second document only.
                        innerXml = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(paramList[2].InnerText);
                        testNode = innerXml?.SelectSingleNode("//test_name");
                        if (testNode != null)
                        {
                            testNameList.Add(testNode.InnerText);
                            slideTestData.Id = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//SERIAL_NUMBER");
                        if (testNode != null)
                        {
                            slideTestData.SerialNumber = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//LOT_NUMBER");
                        if (testNode != null)
                        {
                            slideTestData.LotNumber = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//NOMINAL_REFERENCE_CONCENTRATION");
                        if (testNode != null)
                        {
                            slideTestData.NominalReferenceConcentration = testNode.InnerText;
                        }


                        testNode = innerXml?.SelectSingleNode("//REFERENCE_CONCENTRATION");
                        if (testNode != null)
                        {
                            slideTestData.ReferenceConcentration = testNode.InnerText;
                        }


                        testNode = innerXml?.SelectSingleNode("//RFID_TOLERANCE");
                        if (testNode != null)
                        {
                            slideTestData.RfidTolerance = testNode.InnerText;
                        }


                        #region CalculationResults

                        testNode = innerXml?.SelectSingleNode("//TOTAL");
                        if (testNode != null)
                        {
                            // Stored as a rounded whole number in text form; see
                            // ConvertDoubleToIntString.
                            testResults.Total = ConvertDoubleToIntString(testNode.InnerText);
                        }

                        testNode = innerXml?.SelectSingleNode("//DIFFERENCE_CONCENTRATION");
                        if (testNode != null)
                        {
                            testResults.DifferenceConcentration = ConvertDoubleToIntString(testNode.InnerText);
                        }

                        testNode = innerXml?.SelectSingleNode("//TOLERANCE");
                        if (testNode != null)
                        {
                            testResults.Tolereance = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//TIMESTAMP_COMPLETE");
                        if (testNode != null)
                        {
                            testResults.TimeStamp = testNode.InnerText;
                        }


                        #endregion

                        #region LogContent

                        testNode = innerXml?.SelectSingleNode("//APP_ALGO_VERSION");
                        if (testNode != null)
                        {
                            testResults.AppAlgoVersion = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//APP_VERSION");
                        if (testNode != null)
                        {
                            testResults.AppVersion = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//DEVICE_HARDWARE_VERSION");
                        if (testNode != null)
                        {
                            testResults.DeviceHardwareVersion = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//DEVICE_SERIAL_NUMBER");
                        if (testNode != null)
                        {
                            testResults.DeviceSerialnumber = testNode.InnerText;
                        }

                        testNode = innerXml?.SelectSingleNode("//PLATFORM_VERSION");
                        if (testNode != null)
                        {
                            testResults.DevicePlatformVersion = testNode.InnerText;
                        }

                        #endregion

                        #region PVK expiry xml

                        // Takes the first PVK element. With no PVK, values is null; with a missing
                        // YEAR or MONTH, the int cast of a null element throws. Both cases fall to
                        // the catch and give NA. Otherwise the text is the month, a dash and the
                        // year.
                        try
                        {
                            var values = XElement.Parse(innerXml.OuterXml).Descendants("PVK")
                                .Select(pvk => new
                                {
                                    ExpiryDate_Year = (int)pvk.Element("EXPIRY_DATE")?.Element("YEAR"),
                                    ExpiryDate_Month = (int)pvk.Element("EXPIRY_DATE")?.Element("MONTH")
                                }).FirstOrDefault();


                            slideTestData.ExpiryDate = values.ExpiryDate_Month.ToString() + " - " + values.ExpiryDate_Year.ToString();
                        }
                        catch (Exception)
                        {
                            slideTestData.ExpiryDate = CellulaText.NA;

                        }
                        #endregion
                    }
                }

                catch (Exception)
                {
                    MethodExecutorState = MethodExecutorState.MethodCancelledState;
                }

                // Slide data comes from the first file only, while each of the six files adds a
                // results entry.
                if (i == 0)
                {
                    SlideTestDataCollection.Add(slideTestData);
                }

                SlideTestResultsCollection.Add(testResults);
            }
            // True only if at least one test_name was found and every name found, up to two per
            // file, equals the expected slide name for TestType.
            bool allStatesTrue = testNameList.Count > 0 && testNameList.All(o => (o == TestSlideName[(int)TestType]));
            // Passed needs a status from each file, all of them 1, plus the slide-name check;
            // anything else is Failed. Example: six statuses of 1 but one name for a different
            // slide give Failed and WrongTestSlideUsed.
            Result = overallStatus.Count == SlideTestResultsCollection.Count && overallStatus.All(x => x == "1")
                ? allStatesTrue
                    ? ExecutorResult.Passed
                    : ExecutorResult.Failed
                : ExecutorResult.Failed;
            // Also set when no name was found at all, since allStatesTrue is then false.
            if (!allStatesTrue)
            {
                MethodExecutorState = MethodExecutorState.WrongTestSlideUsed;
            }
        }

        /// <summary>
        /// Parses with the invariant culture and any number style, then rounds with Math.Round's
        /// default round-to-even rule. So "2.5" gives 2, "3.5" gives 4 and "1,234.6" gives 1235.
        /// Text that does not parse is replaced by a fixed message, which becomes the displayed
        /// value of the field.
        /// </summary>
        private string ConvertDoubleToIntString(string input)
        {
            double number;
            bool success = double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out number);

            if (success)
            {
                // Round to zero decimal places
                number = Math.Round(number, 0);

                // Convert to integer
                int integerPart = (int)number;
                return integerPart.ToString();
            }
            else
            {
                // Handle conversion failure if necessary
                return "Invalid number format";
            }
        }
        /// <summary>
        /// Resolves both paths to full form, which settles segments such as "..". The file path
        /// must then start with the base folder plus a trailing separator, compared
        /// case-insensitively. The separator keeps a sibling such as results2 from matching base
        /// results. The loop catches the thrown exception and sets ErrorState and Failed.
        /// </summary>
        private static void EnsureInsideFolder(string baseFolder, string filePath)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(filePath);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Result file name points outside the result folder.");
            }
        }

        /// <summary>
        /// Runs the polling loop on a thread-pool task and returns without awaiting it. Each pass
        /// inspects the state only while a method is active, then waits the given interval. The
        /// loop ends when the token is cancelled or _stopWorker is set. Cancelling during the wait
        /// ends it through the exception from Task.Delay, which sits outside the try.
        /// </summary>
        private void BackgroundWorker(int milliseconds, CancellationToken cancellationToken)
        {
            Task.Run(async () =>
            {
                while (cancellationToken.IsCancellationRequested == false && _stopWorker == false)
                {
                    IMethodResult[] methodResults = null;

                    try
                    {
                        if (_method != null)
                        {
                            switch (MethodExecutorState)
                            {
                                case MethodExecutorState.ReadingResultState:
                                    {
                                        Logger.Debug("GetError()");

                                        // Set before the wait, so this pass is the loop's last and
                                        // results are read once.
                                        _stopWorker = true;
                                        await Task.Delay(2000, cancellationToken);

                                        // _method is checked again because Cancel or Cleanup on
                                        // another thread may clear it during the wait. A device
                                        // error ends the run as Failed without pulling any files.
                                        if (_method != null && _method.GetError() != MethodError.Success)
                                        {
                                            CleanupMethod();
                                            Result = ExecutorResult.Failed;
                                            MethodExecutorState = MethodExecutorState.MethodCancelledState;
                                            break;
                                        }

                                        IMethodResult[] results = null;

                                        if (_method != null)
                                        {
                                            results = _method.GetResults().ToArray();
                                            methodResults = results;
                                        }

                                        // Result files go under this shared temp folder, which is
                                        // created when it does not exist.
                                        string path = CommonBaseClasses.CommonBaseConstants.CertificateTempPath;

                                        if (!Directory.Exists(path))
                                        {
                                            Directory.CreateDirectory(path);
                                        }

                                        if (results != null)
                                        {
                                            Logger.Debug(string.Format("Total files: {0}", methodResults.Length));
                                            string fileNameWithResult = string.Empty;
                                            for (var i = 0; i < methodResults.Length; i++)
                                            {
                                                // use the filenames from results
                                                var subFilename = methodResults[i].FileName;
                                                // A single result file lands directly in the temp
                                                // folder. Several files go into a subfolder named
                                                // after the test, which is deleted and recreated on
                                                // the first file so an earlier run's files are not
                                                // mixed in.
                                                string subPath = path;
                                                var NewSubFileName = TestType.ToString() + Path.GetExtension(subFilename);
                                                if (methodResults.Length > 1)
                                                {
                                                    subPath = Path.Combine(path, TestType.ToString());
                                                }
                                                // Any name containing .xml marks the run as having a
                                                // result file, and the last such name wins.
                                                // ResultFilename gets the test-based name, e.g.
                                                // FanCheck.xml in a FanCheck run, while the file
                                                // itself is saved under the device's name.
                                                if (subFilename.Contains(@".xml"))
                                                {
                                                    fileNameWithResult = NewSubFileName;
                                                    ResultFilename = NewSubFileName;
                                                }

                                                if (!Directory.Exists(subPath))
                                                {
                                                    Directory.CreateDirectory(subPath);
                                                }
                                                else
                                                {
                                                    if (i == 0 && methodResults.Length > 1)
                                                    {
                                                        Directory.Delete(subPath, true);
                                                        Directory.CreateDirectory(subPath);
                                                    }
                                                }
                                                PerformanceTestPath = subPath;

                                                actTestResultPath = subPath;
                                                string newFullPath = Path.Combine(subPath, results[i].FileName);
                                                // Checked before pulling, so a device-supplied name
                                                // that resolves outside subPath is rejected instead
                                                // of written. The exception reaches the loop's outer
                                                // catch.
                                                EnsureInsideFolder(subPath, newFullPath);
                                                await _deviceCommunication.PullFile(cancellationToken,  DeviceFileSystem.USER, results[i].FileName, newFullPath);
                                                // Only in the single-file case does the helper get a
                                                // file path; with several files it keeps the folder.
                                                if (methodResults.Length == 1)
                                                {
                                                    actTestResultPath = newFullPath;
                                                }
                                            }

                                            // Several files mean a slide run, whose Result is set
                                            // by GenerateResultData, so the NotAvailable check
                                            // below skips the file helper.
                                            if (methodResults.Length > 1)
                                            {
                                                EvaluateMainResult();
                                            }

                                            try
                                            {


                                                // With no .xml file nothing is parsed or cleaned up
                                                // here. A single-file run then still has Result
                                                // NotAvailable, and the check below ends it with
                                                // ErrorState.
                                                if (fileNameWithResult != string.Empty)
                                                {
                                                    if (Result == ExecutorResult.NotAvailable)
                                                    {
                                                        Result = CellulaTableHelper.GetExecutorResultFromResultFile(actTestResultPath);
                                                    }

                                                    CleanupMethod();
                                                }
                                            }
                                            catch
                                            {
                                                // Any failure while reading the result file ends the
                                                // run as ReadingResultError with Failed.
                                                _errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
                                                Result = ExecutorResult.Failed;
                                                CleanupMethod();
                                                MethodExecutorState = MethodExecutorState.ReadingResultError;

                                                break;
                                            }

                                            if (Result == ExecutorResult.NotAvailable)
                                            {
                                                _errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
                                                Result = ExecutorResult.Failed;
                                                MethodExecutorState = MethodExecutorState.ErrorState;
                                                CleanupMethod();
                                                break;
                                            }

                                            // Reached whenever some verdict was set, Passed or
                                            // Failed.
                                            MethodExecutorState = MethodExecutorState.MethodFinishedState;
                                        }
                                        else
                                        {
                                            // results stays null only when _method was cleared
                                            // before GetResults, for example by a cancel on
                                            // another thread.
                                            _errorMessageFromDevice = AquariusText.NoResultFilesFound;
                                            Result = ExecutorResult.Failed;
                                            MethodExecutorState = MethodExecutorState.ErrorState;
                                            CleanupMethod();
                                            break;
                                        }

                                        break;
                                    }
                                // Acts only while _method is still set. Cleanup clears it, so
                                // later passes do nothing and the reset to InitializeState happens
                                // once.
                                case MethodExecutorState.MethodCancelledState:
                                    {
                                        CleanupMethod();
                                        MethodExecutorState = MethodExecutorState.InitializeState;
                                        break;
                                    }

                                default:
                                    {
                                        if (MethodExecutorState == MethodExecutorState.InitializeState)
                                        {
                                            Logger.Debug("Init .... ");
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        // Any exception in the pass, including those from EnsureInsideFolder or
                        // PullFile, becomes ErrorState and Failed. The loop continues unless
                        // _stopWorker was already set.
                        _errorMessageFromDevice = ex.Message;
                        MethodExecutorState = MethodExecutorState.ErrorState;
                        Result = ExecutorResult.Failed;
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken);

                    methodResults = null;
                }
            }, cancellationToken);
        }
    }
}
