/*
 * Runs a burette calibration activity from tool selection through to an Excel summary.
 * Initialization checks the core connection, loads tool and balance data, and reads the burette
 * volume and a drive serial number from the module manager. Proceeding from tool selection writes
 * the chosen reference burette and balance data to an input database file, builds one checklist
 * test for the reference burette followed by one per connected burette module, and prepares an
 * empty map of result file names per test. As results arrive their file names fill that map; once
 * a checklist test has every name, a workbook of the measured weights is built in the background
 * and its path is attached to that test. CanTestItemStart makes the 50% and 100% steps wait for
 * the earlier steps to pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ServiceTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Burette.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using OfficeOpenXml;
using CustomerReportXmlGenerators = PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using IO = System.IO;

// ReSharper disable InconsistentNaming

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration.Burette
{
	/// <summary>
	/// Burette-specific calibration activity layered on CalibrationBaseActivity; subclasses can
	/// override IsReferenceBuretteOffered to leave the reference burette data out of the input
	/// file.
	/// </summary>
	public abstract class BuretteCalibrationBaseActivity : CalibrationBaseActivity
	{
		/// <summary>
		/// Kept so initialization can check the connection state and the Excel export can read the
		/// device serial number.
		/// </summary>
		private readonly ICore _core;
		private readonly ITestList _testList;
		/// <summary>
		/// Test list used only for the reference burette checklist test; _testList is used for the
		/// connected burette modules.
		/// </summary>
		private readonly ITestList _referenceBuretteTestList;
		private readonly IBuretteCalibrationDefinedModuleManager _moduleManager;
		private readonly IBuretteCalibrationMethodExecutor _methodExecutor;

		/// <summary>
		/// Set by SaveSelectedTools and null until then; ExecuteMethod and the Excel export both
		/// read these two fields, so tools must be saved before any test runs.
		/// </summary>
		private BalanceData _balanceData;
		private BuretteData _buretteData;

		protected ITestList TestList
		{
			get { return _testList; }
		}

		protected IBuretteCalibrationDefinedModuleManager ModuleManager
		{
			get { return _moduleManager; }
		}

		/// <summary>
		/// Builds a new collection on each call from the current BuretteVolume, which is None until
		/// initialization reads it.
		/// </summary>
		protected override ICollection<CalibrationToolType> CalibrationTools
		{
			get { return new Collection<CalibrationToolType> { BuretteVolume }; }
		}

		public override string ActivityNameTextId
		{
			get { return "Aquarius:CalibrateBuretteTitle"; }
		}

		protected override ModuleType ModuleType
		{
			get { return ModuleType.Burette; }
		}

		protected override AquariusTest TestType
		{
			get { return AquariusTest.BuretteCalibration; }
		}

		private string _path
		{
			get
			{
				return CommonBaseConstants.CertificateExportStoragePath;
			}
		}

		/// <summary>
		/// Location of the input database file that SaveSelectedTools rewrites each time tools are
		/// saved.
		/// </summary>
		private string _fullPath
		{
			get
			{
				return Path.Combine(_path, AquariusConstants.BuretteCalibrationInputFileName);
			}
		}

		/// <summary>
		/// Folder where the result file names recorded by CreateResultFileExport are resolved.
		/// </summary>
		private string _resultPath
		{
			get
			{
				return CommonBaseConstants.CertificateTempPath;
			}
		}

		/// <summary>
		/// Stays None if reading it from the module manager fails during initialization.
		/// </summary>
		public CalibrationToolType BuretteVolume { get; private set; } = CalibrationToolType.None;
		/// <summary>
		/// When false, SaveSelectedTools keeps empty placeholder records instead of the selected
		/// burette data, but still sets the volume.
		/// </summary>
		protected virtual bool IsReferenceBuretteOffered
		{
			get { return true; }
		}

		public override bool CalibrationToolsAreSelected
		{
			// Fully selected only when a burette for the current volume is selected and the
			// balance data has no error.
			get { return CalibrationToolsDataList.BuretteDataList.IsBuretteSelected(BuretteVolume) && !BalanceServiceTool.BalanceData.HasError; }
		}

		public override bool SomeCalibrationToolsAreSelected
		{
			// Partly selected when either the burette is selected or the balance has unsaved data.
			get { return CalibrationToolsDataList.BuretteDataList.IsBuretteSelected(BuretteVolume) || BalanceServiceTool.BalanceData.HasUnsavedData; }
		}

		/// <summary>
		/// Stays empty if the module manager reads fail, and is then written to the input file as
		/// such.
		/// </summary>
		private string _dDriveSerialNumber = string.Empty;

		/// <summary>
		/// Per checklist test, maps each test type to its result file name; an empty string marks a
		/// result not yet produced, which holds back the Excel export.
		/// </summary>
		private readonly Dictionary<ICalibrationChecklistTest, Dictionary<AquariusTest, string>> _resultFileList = new Dictionary<ICalibrationChecklistTest, Dictionary<AquariusTest, string>>();

		public BuretteCalibrationBaseActivity(
			ICalibrationToolsDataList calibrationToolsDataList,
			IBalanceServiceTool balanceServiceTool,
			ITestList testList,
			IReferenceBuretteCalibrationList referenceBuretteTestList,
			ICore core,
			IArmService armService,
			IDeviceCommunication deviceCommunication,
			IBuretteCalibrationDefinedModuleManager moduleManager,
			IConnectedModuleManager connectedModuleManager,
			IBuretteCalibrationMethodExecutor methodExecutor,
			IEventNotifier eventNotifier,
			IRecordService recordService)
			: base(calibrationToolsDataList, balanceServiceTool, testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, eventNotifier, recordService)
		{
			_core = core;
			_testList = testList;
			_referenceBuretteTestList = referenceBuretteTestList;
			_moduleManager = moduleManager;
			_methodExecutor = methodExecutor;
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// Throws before any state or data is touched, so a failed start leaves the activity
			// unchanged.
			if (_core.CoreState != CoreState.Connected)
			{
				throw new ConnectionRequiredException();
			}

			State = CalibrationActivityState.Initializing;

			// Changes in both the tool list and the balance data are routed to the same handler.
			CalibrationToolsDataList.InitializeData();
			CalibrationToolsDataList.PropertyChanged += Data_PropertyChanged;

			BalanceServiceTool.InitializeData();
			BalanceServiceTool.PropertyChanged += Data_PropertyChanged;

			try
			{
				// The module manager is initialized first because the two reads after it depend on
				// it; if any call throws, the remaining steps in the try are skipped, so a failed
				// volume read also leaves the serial number empty.
				await _moduleManager.Initialize(cancellationToken);
				BuretteVolume = await _moduleManager.GetBuretteVolume(cancellationToken);
				_dDriveSerialNumber = await _moduleManager.GetDDriveSerialNumber(cancellationToken);

				// Looks up the balance-connected property by name and presets it to Select only
				// when it is a SingleEnumProperty.
				var balanceConnectedProperty = BalanceServiceTool.BalanceData.Properties.FirstOrDefault(x => x.PropertyName == AquariusText.BalanceConnected) as SingleEnumProperty;
				if (balanceConnectedProperty != null)
				{
					balanceConnectedProperty.NewSelectedValue = BalanceConnected.Select;
				}
			}
			catch
			{
				/* reading isn't mandatory */
			}

			// CalibrationToolsAreMissing comes from the base class; when it reports missing tools
			// the activity stops in the Error state.
			if (CalibrationToolsAreMissing())
			{
				MissingCalibrationToolError = true;
				State = CalibrationActivityState.Error;
			}
			else
			{
				State = CalibrationActivityState.SelectingCalibrationTools;
			}
		}

		public override async Task Proceed()
		{
			// Only the tool-selection step is handled here; every other state is passed on to the
			// base implementation.
			if (State == CalibrationActivityState.SelectingCalibrationTools)
			{
				State = CalibrationActivityState.SavingSelectedTools;

				// Order matters: saving sets _balanceData and _buretteData and writes the input
				// file, the test list is built next, and the results storage is filled from the
				// ChecklistTests that UpdateChecklistTests sets.
				SaveSelectedTools();

				UpdateChecklistTests(await GetInitializedTestList(CancellationTokenSource.Token));

				InitializeResultsStorage();

				State = CalibrationActivityState.Calibrating;
			}
			else
			{
				await base.Proceed();
			}
		}

		protected override void SaveSelectedTools()
		{
			if (!Directory.Exists(_path))
			{
				Directory.CreateDirectory(_path);
			}

			// Starts with placeholder records for all three sizes, each with three empty
			// certificate records, so the file has the full structure; Volume stays 0 if
			// BuretteVolume matches no case below.
			var data = new BuretteCalibrationInputRecord
			{
				Burette10MLDataRecord = new BuretteDataRecord
				{
					ReferenceBuretteRecord = new ReferenceBuretteRecord(),
					BuretteCertificateRecord = new[] { new BuretteCertificateRecord(), new BuretteCertificateRecord(), new BuretteCertificateRecord() },
				},

				Burette5MLDataRecord = new BuretteDataRecord
				{
					ReferenceBuretteRecord = new ReferenceBuretteRecord(),
					BuretteCertificateRecord = new[] { new BuretteCertificateRecord(), new BuretteCertificateRecord(), new BuretteCertificateRecord() },
				},

				Burette2MLDataRecord = new BuretteDataRecord
				{
					ReferenceBuretteRecord = new ReferenceBuretteRecord(),
					BuretteCertificateRecord = new[] { new BuretteCertificateRecord(), new BuretteCertificateRecord(), new BuretteCertificateRecord() },
				},
				Volume = new decfloat(0),
				DDriveSerialNumber = _dDriveSerialNumber,
			};

			// Only the record for the selected size is replaced; for ReferenceBurette5ML the 5 mL
			// record gets the selected burette data and Volume becomes 5, while the 10 mL and 2 mL
			// records stay placeholders.
			switch (BuretteVolume)
			{
				case CalibrationToolType.ReferenceBurette10ML:
					if (IsReferenceBuretteOffered)
					{
						data.Burette10MLDataRecord = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(CalibrationToolType.ReferenceBurette10ML).GetBuretteDataRecord();
					}
					data.Volume = new decfloat(10);
					break;
				case CalibrationToolType.ReferenceBurette5ML:
					if (IsReferenceBuretteOffered)
					{
						data.Burette5MLDataRecord = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(CalibrationToolType.ReferenceBurette5ML).GetBuretteDataRecord();
					}
					data.Volume = new decfloat(5);
					break;
				case CalibrationToolType.ReferenceBurette2ML:
					if (IsReferenceBuretteOffered)
					{
						data.Burette2MLDataRecord = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(CalibrationToolType.ReferenceBurette2ML).GetBuretteDataRecord();
					}
					data.Volume = new decfloat(2);
					break;
			}

			data.BalanceRecord = BalanceServiceTool.BalanceData.GetBalanceRecord();
			// The balance and burette data are kept here for method execution and the Excel
			// export.
			_balanceData = BalanceServiceTool.BalanceData;
			_buretteData = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(BuretteVolume);

			var records = new List<IGenericRecord>();
			records.Add(data);

			// Writes a database holding this single input record to _fullPath.
			PdkDbUtility.SavePdkDb(new pdkdb { resources = records.ToArray() }, _fullPath);
		}

		protected override async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken)
		{
			var checklistTests = new List<IChecklistTest>();

			// Each connected module of the Burette type becomes one checklist test.
			var moduleList = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);

			var buretteList = new List<IModuleData>();
			// The reference burette entry takes the serial number of the selected burette's
			// reference record, is typed ReferenceBurette and is numbered 1.
			var buretteDataRecord = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(BuretteVolume).GetBuretteDataRecord();
			buretteList.Add(new ModuleData(AquariusText.ReferenceBurette,
				buretteDataRecord.ReferenceBuretteRecord.SerialNumber,
				ModuleType.ReferenceBurette, 1));

			// The reference burette test is added first; its counter is separate from moduleCount,
			// so the first module is also numbered 1.
			int count = 1;
			foreach (var burette in buretteList)
				{
					var checklistTest = new CalibrationChecklistTest(_referenceBuretteTestList, null, _moduleManager, burette, count++, true);
					await checklistTest.InitializeAsync(cancellationToken);

					checklistTest.PropertyChanged += ChecklistTest_PropertyChanged;

					checklistTests.Add(checklistTest);
				}

			int moduleCount = 1;
			foreach (var module in moduleList)
			{
				// Connected modules use the series burette test list, unlike the reference entry
				// above.
				var calibrationChecklistTest = new CalibrationChecklistTest(_testList, null, _moduleManager, module, moduleCount++, true);
				await calibrationChecklistTest.InitializeAsync(cancellationToken);

				calibrationChecklistTest.PropertyChanged += ChecklistTest_PropertyChanged;

				checklistTests.Add(calibrationChecklistTest);
			}

			return checklistTests;
		}

		private void InitializeResultsStorage()
		{
			// Adds an empty name for every test type in each calibration checklist test; existing
			// entries are left alone, so names already recorded survive a repeated call.
			foreach (var checklistTest in ChecklistTests)
			{
				var calibrationChecklistTest = checklistTest as ICalibrationChecklistTest;

				if (calibrationChecklistTest != null)
				{
					if (!_resultFileList.ContainsKey(calibrationChecklistTest))
					{
						_resultFileList.Add(calibrationChecklistTest, new Dictionary<AquariusTest, string>());
					}

					foreach (var testItem in calibrationChecklistTest.Checklist)
					{
						var testType = testItem.TestType;

						if (!_resultFileList[calibrationChecklistTest].ContainsKey(testType))
						{
							_resultFileList[calibrationChecklistTest].Add(testType, string.Empty);
						}
					}
				}
			}
		}

		private bool CanProduceResultExcelFile(ICalibrationChecklistTest calibrationChecklistTest)
		{
			// True only when every test type of the checklist test has a non-empty file name; an
			// empty inner map counts as complete, since All is true on no elements.
			return _resultFileList[calibrationChecklistTest].Values.All(x => x != string.Empty);
		}

		protected override async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken)
		{
			// Passes on the balance and burette data captured by SaveSelectedTools along with the
			// caller's arguments.
			await _methodExecutor.ExecuteMethod(testType, configFileFullPathList, moduleData, _balanceData, _buretteData, cancellationToken);
		}

		protected override async void CreateResultFileExport(AquariusTest testType, string resultFileName, IChecklistTestItem testItem)
		{
			// Items that belong to no calibration checklist test are ignored.
			var calibrationChecklistTest = GetCalibrationChecklistTest(testItem);

			if (calibrationChecklistTest == null)
			{
				return;
			}

			if (_resultFileList.ContainsKey(calibrationChecklistTest))
			{
				// Overwrites any earlier name, so a rerun's newest result file is the one
				// exported.
				_resultFileList[calibrationChecklistTest][testType] = resultFileName;
			}

			if (CanProduceResultExcelFile(calibrationChecklistTest))
			{
				// Once all three names are known, the workbook is built on the thread pool and its
				// path is attached to the checklist test.
				var filePath = (await Task.Run(() => CreateExcelExportFile(_resultFileList[calibrationChecklistTest]))).ToString();

				calibrationChecklistTest.ResultFileFullPath = filePath;
			}
		}

		protected override void ResetTest(IChecklistTestItem testItem)
		{
			// After the base reset, the name is cleared so the export waits until the test
			// produces a new result.
			base.ResetTest(testItem);

			var calibrationChecklistTest = GetCalibrationChecklistTest(testItem);

			if (calibrationChecklistTest != null)
			{
				_resultFileList[calibrationChecklistTest][testItem.TestType] = string.Empty;
			}
		}

		private FileInfo CreateExcelExportFile(Dictionary<AquariusTest, string> resultFiles)
		{
			try
			{
				if (resultFiles.Count < 3)
				{
					// this shouldn't happen, but if something goes wrong it will
					return null;
				}

				// A 10% reference burette entry in the map selects the reference test list;
				// otherwise the series list is used, and the list supplies the 10%, 50% and 100%
				// test types.
				var isReferenceBurette = resultFiles.ContainsKey(AquariusTest.CalibrateReferenceBurette10Percent);

				var buretteList = (isReferenceBurette ? _referenceBuretteTestList : _testList) as IBuretteCalibrationBaseList;
				if (buretteList == null)
				{
					return null;
				}

				// The formatted summary is built from the 10% result file, together with the
				// device serial number and the saved balance and burette data.
				var path = Path.Combine(_resultPath, resultFiles[buretteList.TenPercentTestType]);
				var record = PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators.AquariusTableHelper.GetCalibrateBuretteFormattedResult(AquariusTest.CalibrateBurette10Percent, path, _core.Context.DsmDevice.SerialNumber, _balanceData, _buretteData);

				using (var package = new ExcelPackage())
				{
					// Add a new worksheet to the empty workbook
					var worksheet = package.Workbook.Worksheets.Add("Lars export");

					// i is the current 1-based row and j the first column; most writes advance i
					// as they go.
					int i = 1;
					int j = 1;

					var title = isReferenceBurette ? AquariusText.CalibrationReferenceBurette : AquariusText.CalibrationBurette;
					worksheet.Cells[i++, j].Value = title;

					// Titles start a new section after a blank row and parameters write a label in
					// column 1 and a value in column 2; skipped items jump past the row advance at
					// the bottom of the loop.
					foreach (var item in record.Items)
					{
						if (item is Title)
						{
							var titleHeader = item as Title;

							if (titleHeader.Key == "Results" || titleHeader.Key == "Aquarius:Results")
							{
								continue;
							}

							i++;
							worksheet.Cells[i, j].Value = LocalizationManager.Translate(titleHeader.Key);
						}

						if (item is TranslatableParameter)
						{
							var translPar = item as TranslatableParameter;

							if (translPar.Key == "Aquarius:OverallStatus" || translPar.Key == "10%")
							{
								continue;
							}

							worksheet.Cells[i, j].Value = LocalizationManager.Translate(translPar.Key);
							worksheet.Cells[i, j + 1].Value = LocalizationManager.Translate(translPar.Value);
						}

						if (item is TranslatableParameterKeyOnly)
						{
							var translParKeyOnly = item as TranslatableParameterKeyOnly;

							if (translParKeyOnly.Key == "Aquarius:OverallStatus" || translParKeyOnly.Key == "10%")
							{
								continue;
							}

							// The volume value is split on a space into number and unit, so "5.000
							// mL" puts "5.000" in column 2 and "mL" in column 3; any other shape
							// leaves the value cells empty.
							if (translParKeyOnly.Key == "Aquarius:Volume")
							{
								worksheet.Cells[i, j].Value = LocalizationManager.Translate(translParKeyOnly.Key);

								var array = translParKeyOnly.Value.Split(' ');

								if (array.Length == 2)
								{
									worksheet.Cells[i, j + 1].Value = array[0];
									worksheet.Cells[i, j + 2].Value = array[1];
								}
							}
							else
							{
								worksheet.Cells[i, j].Value = LocalizationManager.Translate(translParKeyOnly.Key);
								worksheet.Cells[i, j + 1].Value = translParKeyOnly.Value;
							}
						}

						// Table header and table row items do not move to a new row.
						if (!(item is TableHeaderFixedEqualWidthBigText || item is TableRowFixedEqualWidth))
						{
							i++;
						}
					}

					// Reference burette exports add its certificate number, last calibration date
					// and a table with one row per certificate record.
					if (isReferenceBurette)
					{
						var reference = CalibrationToolsDataList.BuretteDataList.GetSelectedBurette(BuretteVolume);
						var referenceBuretteRecord = reference.ReferenceBuretteData.GetReferenceBuretteRecord();
						var buretteRecords = reference.BuretteCertificateDataList.GetBuretteCertificateRecords();

						i++;
						worksheet.Cells[i++, j].Value = AquariusText.ReferenceBurette;
						worksheet.Cells[i, j].Value = AquariusText.CertificateNumber;
						worksheet.Cells[i++, j + 1].Value = referenceBuretteRecord.CertificateNumber;
						worksheet.Cells[i, j].Value = AquariusText.LastCalibrationDate;
						worksheet.Cells[i, j + 1].Value = referenceBuretteRecord.LastCertificationDate.ToShortDateString();

						// Leaves one blank row between the date and the certificate table.
						i = i + 2;
						worksheet.Cells[i, j].Value = AquariusText.PartialVolumePercent;
						worksheet.Cells[i, j + 1].Value = AquariusText.NominalValueML;
						worksheet.Cells[i, j + 2].Value = AquariusText.CalibratedVolumeML;
						worksheet.Cells[i++, j + 3].Value = AquariusText.UncertaintyUL;

						foreach (var burette in buretteRecords)
						{
							worksheet.Cells[i, j].Value = burette.PartialVolume;
							worksheet.Cells[i, j + 1].Value = burette.NominalValue;
							worksheet.Cells[i, j + 2].Value = burette.MeasuredValue;
							worksheet.Cells[i++, j + 3].Value = burette.Uncertainty;
						}
					}

					// A blank row, the Results label, then one more blank row before the weight
					// sections.
					i++;
					worksheet.Cells[i, j].Value = AquariusText.Results;
					i = i + 2;

					// Each section writes its percent label, a column header in column 2, then one
					// row per test point with a 1-based index and its weight; three points fill
					// rows numbered 1 to 3.
					if (resultFiles.ContainsKey(buretteList.TenPercentTestType))
					{
						var testType = buretteList.TenPercentTestType;
						var resultFullPath = Path.Combine(_resultPath, resultFiles[testType]);

						var points = GetResultValues(resultFullPath);

						worksheet.Cells[i++, j].Value = "10%";
						worksheet.Cells[i++, j + 1].Value = isReferenceBurette ? AquariusText.RefBuretteG : AquariusText.SeriesBuretteG;

						for (int k = 0; k < points.Length; k++)
						{
							worksheet.Cells[i, j].Value = (k + 1);
							worksheet.Cells[i++, j + 1].Value = points[k].weight;
						}

						// Separates this section from the next; no blank row follows the 100%
						// section.
						i++;
					}

					if (resultFiles.ContainsKey(buretteList.FiftyPercentTestType))
					{
						var testType = buretteList.FiftyPercentTestType;
						var resultFullPath = Path.Combine(_resultPath, resultFiles[testType]);

						var points = GetResultValues(resultFullPath);

						worksheet.Cells[i++, j].Value = "50%";
						worksheet.Cells[i++, j + 1].Value = isReferenceBurette ? AquariusText.RefBuretteG : AquariusText.SeriesBuretteG;

						for (int k = 0; k < points.Length; k++)
						{
							worksheet.Cells[i, j].Value = (k + 1);
							worksheet.Cells[i++, j + 1].Value = points[k].weight;
						}

						i++;
					}

					if (resultFiles.ContainsKey(buretteList.OneHundredPercentTestType))
					{
						var testType = buretteList.OneHundredPercentTestType;
						var resultFullPath = Path.Combine(_resultPath, resultFiles[testType]);

						var points = GetResultValues(resultFullPath);

						worksheet.Cells[i++, j].Value = "100%";
						worksheet.Cells[i++, j + 1].Value = isReferenceBurette ? AquariusText.RefBuretteG : AquariusText.SeriesBuretteG;

						for (int k = 0; k < points.Length; k++)
						{
							worksheet.Cells[i, j].Value = (k + 1);
							worksheet.Cells[i++, j + 1].Value = points[k].weight;
						}
					}

					worksheet.Cells.AutoFitColumns();

					// create file
					if (!Directory.Exists(AquariusConstants.CalibrationExportStoragePath))
					{
						Directory.CreateDirectory(AquariusConstants.CalibrationExportStoragePath);
					}

					// The name carries a prefix plus the current date and time to the second, so
					// two exports in the same second share a name and the existing file is deleted
					// so SaveAs replaces it.
					var prefix = isReferenceBurette ? "CalibrateReferenceBurette" : "CalibrateBurette";
					var fullPathToFile = Path.Combine(AquariusConstants.CalibrationExportStoragePath, prefix + "_" + DateTime.Now.ToString("yyyy-M-d") + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx");
					if (File.Exists(fullPathToFile))
					{
						File.Delete(fullPathToFile);
					}

					var file = new FileInfo(fullPathToFile);

					package.SaveAs(file);

					return file;
				}
			}
			catch (Exception ex)
			{
				// Logged and then rethrown, so the caller still sees the failure.
				Logger.Error(ex);
				throw;
			}
		}

		private LarsBuretteCalibrationTestPoint[] GetResultValues(string resultFullPath)
		{
			// Reads the first resource of the result database as a burette calibration record and
			// returns the test points of its first main sequence result.
			var data = (LarsBuretteCalibrationRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
			return data.sequence_main_result[0].test_point;
		}

		/// <summary>
		/// A null item may start. A 10% step may start until it has passed; a 50% step also needs
		/// its 10% step passed; a 100% step needs both the 10% and 50% steps passed; a step that
		/// has already passed cannot start again.
		/// </summary>
		public bool CanTestItemStart(IChecklistTestItem checklistTestItem)
		{
			if (checklistTestItem == null)
			{
				return true;
			}

			// The checklist test is only consulted by the 50% and 100% cases.
			var calibrationChecklistTest = GetCalibrationChecklistTest(checklistTestItem);
			var testType = checklistTestItem.TestType;

			switch (testType)
			{
				case AquariusTest.CalibrateBurette10Percent:
				case AquariusTest.CalibrateReferenceBurette10Percent:
				case AquariusTest.CalibrateISOBurette10Percent:
					if (checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateReferenceBurette50Percent:
					// First expects the matching 10% item to be in the same checklist as the item
					// being checked.
					if (calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateReferenceBurette10Percent).Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateBurette50Percent:
					if (calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateBurette10Percent).Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateISOBurette50Percent:
					if (calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateISOBurette10Percent).Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateReferenceBurette100Percent:
					// Both earlier steps of the reference burette series must have passed before
					// the 100% step may start.
					var burettePercent10 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateReferenceBurette10Percent);
					var burettePercent50 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateReferenceBurette50Percent);

					if (burettePercent10.Result == ExecutorResult.Passed &&
					    burettePercent50.Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateBurette100Percent:
					var burettePercent10_100 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateBurette10Percent);
					var burettePercent50_100 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateBurette50Percent);

					if (burettePercent10_100.Result == ExecutorResult.Passed &&
					    burettePercent50_100.Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}
					break;

				case AquariusTest.CalibrateISOBurette100Percent:
					var burettePercent10_ISO_100 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateISOBurette10Percent);
					var burettePercent50_ISO_100 = calibrationChecklistTest.Checklist.First(x => x.TestType == AquariusTest.CalibrateISOBurette50Percent);

					if (burettePercent10_ISO_100.Result == ExecutorResult.Passed &&
					    burettePercent50_ISO_100.Result == ExecutorResult.Passed &&
					    checklistTestItem.Result != ExecutorResult.Passed)
					{
						return true;
					}

					break;
			}

			// Reached for unlisted test types and for any case whose conditions are not met.
			return false;
		}
	}
}
