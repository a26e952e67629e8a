/*
 * Runs a checklist-style test activity over every module of one module type: initialization checks
 * the core connection, initializes the module managers, builds one checklist test per module and
 * checks those modules against `_armService`. ExecuteTest runs one checklist item through the
 * method executor. While it runs, the executor's PropertyChanged events are mirrored into
 * ChecklistTestState until a terminal state arrives, which stores the result and unsubscribes.
 * Finish turns all item results into one activity result and writes a record. When a report file
 * handler has been set, finished items and manual checklists also become customer report sections.
 * OnInitializeAsync must run before ExecuteTest, Finish or CreateRecord, because those use
 * `_checklistTests`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest {
	/// <summary>
	/// Subclasses supply the text id, module type and test type, and may override ExecuteMethod,
	/// GetInitializedTestList, CreateCustomerReportEntry and the two empty hooks near the end.
	/// </summary>
	public abstract class ChecklistTestBaseActivity : BaseActivity, IReportActivity {
		/// <summary>
		/// Starts empty, so HasUnsavedData stays false until the user types remarks.
		/// </summary>
		private string _remarks = "";
		/// <summary>
		/// Both flags start true and are replaced by the real checks in OnInitializeAsync.
		/// </summary>
		private bool _modulesAreInDsm = true;
		private bool _modulesHaveSameCustomerIdAsEva = true;
		private ChecklistTestState _checklistTestState = ChecklistTestState.InitializeState;
		/// <summary>
		/// Stays null until OnInitializeAsync or UpdateChecklistTests sets it; CanFinish and
		/// HasUnsavedData test for null, but Reset and CreateRecord do not.
		/// </summary>
		private IEnumerable<IChecklistTest> _checklistTests;
		private readonly ITestList _testList;
		private readonly IChecklistItems _manualChecklist;
		private readonly ICore _core;
		private readonly IArmService _armService;
		private readonly IDeviceCommunication _deviceCommunication;
		private readonly IAquariusBaseModuleManager _moduleManager;
		private readonly IConnectedModuleManager _connectedModuleManager;
		private readonly IMethodExecutorBase _methodExecutor;
		private readonly IFunctionalTestToolsDataList _functionalTestToolDataList;
		private readonly IEventNotifier _eventNotifier;
		private readonly IRecordService _recordService;


		/// <summary>
		/// ExecuteTest sets this item before the run, and only the MethodFinishedState branch
		/// clears it; cancel and error branches leave it set.
		/// </summary>
		private IChecklistTestItem _currentTest;
		private string _errorMessageFromDevice;
		/// <summary>
		/// True only while a non-null handler is set through SetCustomerReportFileHandler; it gates
		/// every customer report write.
		/// </summary>
		private bool _needsCustomerReportEntry;

		protected static readonly ILogger Logger = new Logger();

		/// <summary>
		/// Every dependency except the functional test tool list and the manual checklist must be
		/// non-null. Those two may be null: the tool list is null-checked before InitializeData,
		/// and the manual checklist is passed on to each ChecklistTest.
		/// </summary>
		public ChecklistTestBaseActivity(ITestList testList, ICore core, IArmService armService,
			IDeviceCommunication deviceCommunication, IAquariusBaseModuleManager moduleManager,
			IConnectedModuleManager connectedModuleManager, IMethodExecutorBase methodExecutor,
			IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier,
			IRecordService recordService, IChecklistItems manualChecklist = null) {
			if (testList == null) {
				throw new ArgumentNullException("testList");
			}
			if (core == null) {
				throw new ArgumentNullException("core");
			}
			if (armService == null) {
				throw new ArgumentNullException("armService");
			}
			if (deviceCommunication == null) {
				throw new ArgumentNullException("deviceCommunication");
			}
			if (moduleManager == null) {
				throw new ArgumentNullException("moduleManager");
			}
			if (connectedModuleManager == null) {
				throw new ArgumentNullException("connectedModuleManager");
			}
			if (methodExecutor == null) {
				throw new ArgumentNullException("methodExecutor");
			}
			if (eventNotifier == null) {
				throw new ArgumentNullException("eventNotifier");
			}
			if (recordService == null) {
				throw new ArgumentNullException("recordService");
			}


			_testList = testList;
			_core = core;
			_armService = armService;
			_deviceCommunication = deviceCommunication;
			_moduleManager = moduleManager;
			_connectedModuleManager = connectedModuleManager;
			_methodExecutor = methodExecutor;
			_functionalTestToolDataList = functionalTestToolDataList;
			_eventNotifier = eventNotifier;
			_recordService = recordService;
			_manualChecklist = manualChecklist;
		}


		public abstract string ActivityNameTextId { get; }

		public sealed override string Name {
			get { return LocalizationManager.Translate(ActivityNameTextId); }
		}

		/// <summary>
		/// Each read asks `_testList` for a new set of options; GetExecutorResult only checks
		/// whether that set is empty.
		/// </summary>
		public IEnumerable<IChecklistItemOption> ChecklistOptions {
			get { return _testList.CreateOptions(); }
		}

		public IEnumerable<IChecklistTest> ChecklistTests {
			get { return _checklistTests; }
		}

		protected abstract ModuleType ModuleType { get; }
		protected abstract AquariusTest TestType { get; }
		/// <summary>
		/// When true, CreateResultFileExport runs after every finished method.
		/// </summary>
		protected virtual bool RequiresResultFileExport {
			get { return false; }
		}

		protected ICustomerReportFileHandler CustomerReportFileHandler { get; private set; }

		public string ErrorMessageFromDevice {
			get { return _errorMessageFromDevice; }
		}

		public ChecklistTestState ChecklistTestState {
			get { return _checklistTestState; }
			set {
				_checklistTestState = value;
				RaisePropertyChanged("ChecklistTestState");
			}
		}

		public bool ModulesAreInDsm {
			get { return _modulesAreInDsm; }
			private set {
				_modulesAreInDsm = value;
				RaisePropertyChanged("ModulesAreInDsm");
			}
		}

		public bool ModulesHaveSameCustomerIdAsEva {
			get { return _modulesHaveSameCustomerIdAsEva; }
			private set {
				_modulesHaveSameCustomerIdAsEva = value;
				RaisePropertyChanged("ModulesHaveSameCustomerIdAsEva");
			}
		}

		public override bool HasUnsavedData {
			// Unsaved data means remarks were typed or any checklist test reports its own unsaved
			// data.
			get { return Remarks.Length > 0 || (ChecklistTests != null && ChecklistTests.Any(checklistTest => checklistTest.HasUnsavedData)); }
		}

		public string Remarks {
			get { return _remarks; }
			set {
				// At most 300 characters: a 300-character value is accepted and a 301-character
				// value throws before anything is stored.
				if (value.Length > 300) {
					throw new ArgumentException(string.Format(AquariusText.ArgumentExceptionMaxCharacters, 300));
				}
				if (value.IndexOfAny(AquariusConstants.InvalidCharacters) != -1) {
					throw new ArgumentException(AquariusText.NotAllowedCharacters);
				}
				// PropertyChanged is raised only on a real change, so setting the same text again
				// stays silent.
				if (value != _remarks) {
					_remarks = value;
					RaisePropertyChanged("Remarks");
				}
			}
		}

		public bool CanFinish {
			// False before initialization; with zero modules the list is empty and All returns
			// true, so the activity can finish at once.
			get { return ChecklistTests != null && ChecklistTests.All(x => x.CanFinish); }
		}

		protected void Reset() {
			foreach (IChecklistTest checklistTest in _checklistTests) {
				checklistTest.Reset();
			}
		}

		/// <summary>
		/// Fails fast when the core is not connected, before any module manager or device work
		/// starts.
		/// </summary>
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken) {
			if (_core.CoreState != CoreState.Connected) {
				throw new ConnectionRequiredException();
			}

			await _moduleManager.Initialize(cancellationToken);

			// The connected module manager is initialized only for a defined module manager, which
			// later needs it to look up software versions.
			if (_moduleManager is DefinedBaseModuleManager) {
				await _connectedModuleManager.Initialize(cancellationToken);
			}

			await _deviceCommunication.PerformConnectionCheck(cancellationToken);
			// The test list is built after the connection check, and Reset runs right after so
			// every new test starts clean.
			_checklistTests = await GetInitializedTestList(cancellationToken);

			Reset();

			ModulesAreInDsm = await AllModulesAreInDsm(cancellationToken);
			ModulesHaveSameCustomerIdAsEva = await AllModulesHaveSameCustomerIdAsEva(cancellationToken);

			if (_functionalTestToolDataList != null) {
				_functionalTestToolDataList.InitializeData();
			}
			// The record started here is closed by CreateRecord through FinishRecord.
			_recordService.StartRecord(GetType().FullName);
			await base.OnInitializeAsync(cancellationToken);
		}

		/// <summary>
		/// Builds one ChecklistTest per module, numbered from 1. The last argument is true only for
		/// the first module, while the list is still empty; with three modules the numbers are 1,
		/// 2, 3 and the flags true, false, false. Each test's PropertyChanged is passed up through
		/// ChecklistTest_PropertyChanged.
		/// </summary>
		protected virtual async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken) {
			var checklistTests = new List<IChecklistTest>();
			IEnumerable<IModuleData> moduleNamesAndSerialNumbersAsync = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
			var moduleCount = 1;
			foreach (IModuleData moduleData in moduleNamesAndSerialNumbersAsync) {
				var checklistTest = new ChecklistTest(_testList, _manualChecklist,_moduleManager, moduleData, moduleCount++, !checklistTests.Any());
				await checklistTest.InitializeAsync(cancellationToken);
				checklistTest.PropertyChanged += ChecklistTest_PropertyChanged;

				checklistTests.Add(checklistTest);
			}

			return checklistTests;
		}

		public async Task ExecuteTest(IChecklistTestItem checklistTestItem) {
			// When not connected, ConnectionRequiredEvent is published and the run stops only if a
			// handler cancels it; otherwise it continues without checking the connection again.
			if (_core.CoreState != CoreState.Connected) {
				var connectionRequiredEvent = new ConnectionRequiredEvent();
				_eventNotifier.Publish(connectionRequiredEvent);
				if (connectionRequiredEvent.IsCanceled) {
					return;
				}
			}

			var configFileFullPathList = new List<string>();

			// Only items with settings supply config files; all other items run with an empty
			// list.
			if (checklistTestItem is IChecklistTestItemWithSettings ) {
				configFileFullPathList = ( (IChecklistTestItemWithSettings) checklistTestItem ).GetConfigFileFullPathList();
			}

			// Fills in a missing software version before the run, so the report section written
			// later can show it.
			if (_needsCustomerReportEntry && checklistTestItem.ModuleData.SoftwareVersion == string.Empty) {
				UpdateDefinedModuleSoftwareVersion(checklistTestItem.ModuleData);
			}

			// `_currentTest` is set and reset before the handler is attached, so every state event
			// has an item to write to; the subclass ResetTest hook runs after the item's own
			// reset.
			_currentTest = checklistTestItem;
			_currentTest.ResetTest();
			ResetTest(_currentTest);
			_methodExecutor.PropertyChanged += MethodExecutor_PropertyChanged;
			// The activity's own cancellation token is used, so OnCancelAsync and OnDeactivate
			// also stop this run.
			await ExecuteMethod(_currentTest.TestType, configFileFullPathList, _currentTest.ModuleData, CancellationTokenSource.Token);
		}

		protected virtual async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData,
			CancellationToken cancellationToken) {
			await _methodExecutor.ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
		}
		/// <summary>
		/// Events for other properties are only logged and passed on as a generic change. State
		/// events map one-to-one onto ChecklistTestState, and the terminal states also update the
		/// current item and detach this handler.
		/// </summary>
		private void MethodExecutor_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName != "MethodExecutorState") {
				Logger.Debug("Received PropertyChanged event: " + e.PropertyName);
				RaisePropertyChanged("MethodExecutor_PropertyChanged");
				return;
			}

			switch (_methodExecutor.MethodExecutorState) {
				case MethodExecutorState.InitializeState:
					ChecklistTestState = ChecklistTestState.InitializeState;
					break;
				case MethodExecutorState.SelectConfigFileState:
					ChecklistTestState = ChecklistTestState.SelectConfigFileState;
					break;
				case MethodExecutorState.PreparingDeviceBeforeExecuting:
					ChecklistTestState = ChecklistTestState.PreparingDeviceBeforeExecuting;
					break;
				case MethodExecutorState.OpenAndSendConfigFileState:
					ChecklistTestState = ChecklistTestState.OpenAndSendConfigFileState;
					break;
				case MethodExecutorState.RunningState:
					ChecklistTestState = ChecklistTestState.RunningState;
					break;
				case MethodExecutorState.ReadingResultState:
					ChecklistTestState = ChecklistTestState.ReadingResultState;
					break;
				case MethodExecutorState.FinishedState:
					ChecklistTestState = ChecklistTestState.FinishedState;
					break;
				case MethodExecutorState.MethodFinishedState:
					// The item result is set before the error text is cleared. The text is cleared
					// only for Passed or Failed, so other results keep any earlier error text.
					_currentTest.SetResult(_methodExecutor.Result);
					if (_methodExecutor.Result == ExecutorResult.Passed || _methodExecutor.Result == ExecutorResult.Failed) {
						_currentTest.SetErrorText("");
					}

					if (RequiresResultFileExport)
						CreateResultFileExport(_methodExecutor.TestType, _methodExecutor.ResultFilename, _currentTest);

					if (_needsCustomerReportEntry) {

						if (_currentTest.ModuleData.SoftwareVersion == string.Empty) {
							UpdateDefinedModuleSoftwareVersion(_currentTest.ModuleData);
						}
						// Everything the report needs is read from the executor and `_currentTest`
						// here, because `_currentTest` is cleared a few lines below.
						string resultFileName = _methodExecutor.ResultFilename;
						AquariusTest aquariusTest = _methodExecutor.TestType;
						IModuleData moduleData = _currentTest.ModuleData;
						GenericRecord settings = null;

						if ( _currentTest is IChecklistTestItemWithSettings ) {
							settings = ( (IChecklistTestItemWithSettings) _currentTest ).GetTestSettings();
						}
						// Result is recomputed over all tests before the section is built, because
						// CreateReportSection uses it as the section's first value.
						Result = GetExecutorResult();
						CreateCustomerReportEntry(aquariusTest, resultFileName, moduleData, settings);

					}
					_currentTest = null;
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					// The state is set last, so listeners see the stored result and the cleared
					// current item.
					ChecklistTestState = ChecklistTestState.MethodFinishedState;
					break;
				case MethodExecutorState.MethodCancelledState:
					// A cancelled run keeps its result but sets no error text, and `_currentTest`
					// stays set.
					_currentTest.SetResult(_methodExecutor.Result);
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					ChecklistTestState = ChecklistTestState.MethodCancelledState;
					break;
				case MethodExecutorState.ErrorState:
					// In each error state, the handler is detached first and the device's error
					// message is copied into ErrorMessageFromDevice and into the item. The item
					// result is not set in these states.
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					_errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
					_currentTest.SetErrorText(ErrorMessageFromDevice);
					ChecklistTestState = ChecklistTestState.ErrorState;
					break;
				case MethodExecutorState.ExecuteMethodErrorState:
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					_errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
					_currentTest.SetErrorText(ErrorMessageFromDevice);
					ChecklistTestState = ChecklistTestState.ExecuteMethodErrorState;
					break;
				case MethodExecutorState.StartMethodErrorState:
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					_errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
					_currentTest.SetErrorText(ErrorMessageFromDevice);
					ChecklistTestState = ChecklistTestState.StartMethodErrorState;
					break;
				case MethodExecutorState.ReadingResultError:
					_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
					_errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
					_currentTest.SetErrorText(ErrorMessageFromDevice);
					ChecklistTestState = ChecklistTestState.ReadingResultError;
					break;
			}
			// Reached only for state events, because other properties return early.
			Logger.Debug(string.Format("Current ChecklistTestState: {0}", ChecklistTestState));
		}

		protected override void OnDeactivate() {
			// The handler is detached before Cancel, so state changes raised by the cancellation
			// do not change ChecklistTestState or the current item.
			_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
			_methodExecutor.Cancel();
			base.OnDeactivate();
		}

		protected override async Task OnCancelAsync() {
			_methodExecutor.PropertyChanged -= MethodExecutor_PropertyChanged;
			_methodExecutor.Cancel();
			// Unlike deactivation, an explicit cancel also marks the whole activity result as
			// Canceled.
			Result = ExecutorResult.Canceled;
			await base.OnCancelAsync();
		}

		/// <summary>
		/// Result is computed first, so the record and report reflect all items; manual checklist
		/// sections are written only while a report handler is set.
		/// </summary>
		public virtual Task Finish() {
			Result = GetExecutorResult();
			if (_needsCustomerReportEntry) {
				CreateCustomerReportEntry(TestType, ChecklistTests);
			}
			CreateRecord();
			RaiseCompleted();
			return Task.FromResult(0);
		}

		/// <summary>
		/// Builds a record with a results title, then each test's name and item answers, its
		/// checked manual checklist answers, and a blank separator followed by the remarks. The
		/// record is then finished under ActivityNameTextId.
		/// </summary>
		public void CreateRecord() {
			var results = new FormattedResult();
			results.AppendTitle(new PRIRONOR.Lars3.Record.Title { Key = "Base:Results" });
			foreach (IChecklistTest t in _checklistTests) {
				// Tests without options add nothing here, and a test with an empty name gets no
				// title.
				if (t.ChecklistOptions.Any()) {
					if (t.Name != string.Empty) {
						results.AppendTitle(new PRIRONOR.Lars3.Record.Title { Key = t.Name });
					}
					foreach (IChecklistTestItem ti in t.Checklist) {
						// Every checklist item must have one checked option, because First throws
						// when none is checked.
						results.AppendParameter(new ChecklistParameter { Key = ti.TextKey, Value = ti.Options.First(option => option.IsChecked).NameKey });
					}
				}
				if (t.HasManualChecklist && t.ManualChecklist.ChecklistOptions.Any()) {
					// The counter makes sure a blank separator line appears once, before the first
					// checked manual item, and not at all when no manual item is checked.
					var count = 0;

					foreach (IChecklistItem ti in t.ManualChecklist.Checklist) {
						IChecklistItemOption option = ti.Options.FirstOrDefault(o => o.IsChecked);
						if (option != null) {
							if (count++ == 0) {
								results.AppendParameter(new ChecklistParameter { Key = "" });
							}
							results.AppendParameter(new ChecklistParameter { Key = ti.TextKey, Value = option.NameKey });
						}
					}
				}
			}
			results.AppendParameter(new ChecklistParameter { Key = "" });
			results.AppendParameter(new ChecklistParameter { Key = "Base:RemarksTitle", Value = Remarks });
			_recordService.AppendPart(results);
			_recordService.FinishRecord(ActivityNameTextId);
		}

		/// <summary>
		/// With no options the result is always Passed. Otherwise any Failed gives Failed, all
		/// NotAvailable gives NotAvailable, and anything else gives Passed. For example, Passed and
		/// NotAvailable give Passed, while Passed and Failed give Failed. An empty test list passes
		/// both All checks and gives NotAvailable.
		/// </summary>
		private ExecutorResult GetExecutorResult() {
			if (ChecklistOptions.Any()) {
				ExecutorResult result = _checklistTests.All(checklistTest => checklistTest.GetExecutorResult() != ExecutorResult.Failed) ? ExecutorResult.Passed : ExecutorResult.Failed;
				if (_checklistTests.All(checklistTest => checklistTest.GetExecutorResult() == ExecutorResult.NotAvailable)) {
					result = ExecutorResult.NotAvailable;
				}
				return result;
			}
			return ExecutorResult.Passed;
		}

		#region CustomerReport

		/// <summary>
		/// Passing null turns customer report entries off again.
		/// </summary>
		public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler) {
			_needsCustomerReportEntry = customerReportFileHandler != null;
			CustomerReportFileHandler = customerReportFileHandler;
		}
		/// <summary>
		/// The title is the test type, plus a space and the serial number when the serial is not
		/// empty. The section starts with the current activity Result as its value.
		/// </summary>
		private Section CreateReportSection(AquariusTest testType, IModuleData moduleData) {
			String sectionTitle = string.Format("{0}", testType);
			if (moduleData.SerialNumber != string.Empty) {
				sectionTitle = sectionTitle + " " + moduleData.SerialNumber;
			}

			var portSection = new Section(sectionTitle, "", Result.ToString());
			ICustomerReportItem name = new Text("ModuleName", moduleData.Name);
			ICustomerReportItem serialNo = new Text("SerialNumber", moduleData.SerialNumber);
			ICustomerReportItem softwareVersion = new Text("SoftwareVersion", moduleData.SoftwareVersion);
			portSection.addChild(ref name);
			portSection.addChild(ref serialNo);
			portSection.addChild(ref softwareVersion);
			return portSection;
		}

		/// <summary>
		/// The result file is read from the certificate temp folder, and the section value set from
		/// the constructor is replaced by the result read from that file.
		/// </summary>
		protected virtual void CreateCustomerReportEntry(AquariusTest testType, String resultFileName, IModuleData moduleData, GenericRecord testSettings) {
			Section portSection = CreateReportSection(testType, moduleData);
			String resultDir = CommonBaseConstants.CertificateTempPath;
			String fileName = Path.Combine(resultDir, resultFileName);

			portSection.setValue(AquariusTableHelper.GetExecutorResultFromResultFile(fileName).ToString());

			// Within a drive functional test, burette RFID results use the drive RFID tables. Only
			// the tables change, because the section title was already built from the original
			// test type.
			if (TestType == AquariusTest.DDriveFunctionalTest && testType == AquariusTest.BuretteRfid) {
				testType = AquariusTest.DDriveRfidV1;
			}

			// Result tables come first and test equipment tables follow, in the order the helper
			// returns them.
			foreach (var item in AquariusTableHelper.GetTablesForReport(testType, fileName, moduleData, _functionalTestToolDataList)) {
				ICustomerReportItem tableItem = item;
				portSection.addChild(ref tableItem);
			}

			foreach (var item in AquariusTableHelper.GetTestEquipmentTablesForReport(testType, _functionalTestToolDataList)) {
				ICustomerReportItem tableItem = item;
				portSection.addChild(ref tableItem);
			}

			CustomerReportFileHandler.AddDataToFile(portSection);
		}
		/// <summary>
		/// Used by Finish. Only modules with a manual checklist get a section, and its value is the
		/// manual checklist's own result.
		/// </summary>
		protected void CreateCustomerReportEntry(AquariusTest testType, IEnumerable<IChecklistTest> checklistTests) {
			foreach (IChecklistTest item in checklistTests) {
				if (!item.HasManualChecklist) continue;
				Section portSection = CreateReportSection(testType, item.ModuleData);
				portSection.setValue(item.ManualChecklist.GetExecutorResult().ToString());
				foreach (var listItem in AquariusTableHelper.GetTablesForReport(testType, item.ManualChecklist)) {
					ICustomerReportItem tableItem = listItem;
					portSection.addChild(ref tableItem);
				}
				CustomerReportFileHandler.AddDataToFile(portSection);
			}
		}
		#endregion

		/// <summary>
		/// Forwards any child test change as one generic change, so views can re-read CanFinish and
		/// HasUnsavedData.
		/// </summary>
		protected void ChecklistTest_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			RaisePropertyChanged("ChecklistTest_PropertyChanged");
		}

		/// <summary>
		/// Replaces the test list, resets it and starts a new record, so a later CreateRecord works
		/// on the new list.
		/// </summary>
		protected void UpdateChecklistTests(List<IChecklistTest> checklistTests) {
			_checklistTests = checklistTests;
			Reset();
			_recordService.StartRecord(GetType().FullName);
		}

		/// <summary>
		/// Empty hooks: the first runs after a finished method when RequiresResultFileExport is
		/// true, and the second runs in ExecuteTest after the item's own reset.
		/// </summary>
		protected virtual void CreateResultFileExport(AquariusTest testType, String resultFileName, IChecklistTestItem testItem) { }
		protected virtual void ResetTest(IChecklistTestItem testItem) { }

		/// <summary>
		/// Queries `_armService` once per serial number, one after another, and returns false at
		/// the first module with no devices. No modules gives true.
		/// </summary>
		private async Task<bool> AllModulesAreInDsm(CancellationToken cancellationToken) {
			IEnumerable<IModuleData> moduleNamesAndSerialNumbersAsync = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
			foreach (IModuleData moduleData in moduleNamesAndSerialNumbersAsync) {
				if ((await _armService.GetDevicesAsync(moduleData.SerialNumber)).Length == 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Makes one query for the core's customer id with the model types Titrator and
		/// Accessories; each module serial must appear in the result. With no devices returned, any
		/// module gives false.
		/// </summary>
		private async Task<Boolean> AllModulesHaveSameCustomerIdAsEva(CancellationToken cancellationToken) {
			IEnumerable<IModuleData> modules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
			String ctrlTkCustomerId = _core.Context.DsmDevice.DsmCustomer.Id;
			Device[] devices = await _armService.GetDevicesByCustomerIdAndModelTypesAsync(ctrlTkCustomerId, new[] { "Titrator", "Accessories" }, false);
			foreach (var module in modules) {
				if (devices.All(x => x.SerialNumber != module.SerialNumber)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only defined module managers store versions, and an empty version from the connected
		/// manager is never written. A found version is updated and the defined modules are saved
		/// straight away.
		/// </summary>
		private void UpdateDefinedModuleSoftwareVersion(IModuleData moduleData) {

			var parentModuleManager = _moduleManager as IDefinedBaseModuleManager;

			if (parentModuleManager == null)
				return;

			String softwareVersion = _connectedModuleManager.GetSoftwareVersion(moduleData.ModuleType, moduleData.ModuleNumber, moduleData.SerialNumber);

			if (softwareVersion == string.Empty)
				return;

			parentModuleManager.UpdateSoftwareVersion(moduleData.ModuleType, moduleData.SerialNumber, softwareVersion);
			parentModuleManager.SaveDefinedModules();
		}
	}
}
