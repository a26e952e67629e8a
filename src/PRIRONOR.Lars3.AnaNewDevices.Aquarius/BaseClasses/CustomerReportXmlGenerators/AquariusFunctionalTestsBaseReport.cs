/*
 * Builds a functional-test customer report by regrouping report tables that already exist into one
 * section per Aquarius module instance. FinalizeReportTables reads the defined modules and their
 * serial numbers, looks up the section for each expected subtest, and pools the rows of each known
 * table id under a "tableId serial" key. It fills gaps with N/A template rows, then emits module
 * sections, a summary row per section and a test equipment section. The overridden section hooks
 * only return what FinalizeReportTables stored; before it runs they return an empty list or empty
 * placeholder sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators
{
	/// <summary>
	/// Subclasses can change the generator electrode tests and table ids through the two virtual
	/// lists and GetModuleTypeFromTableId. These must name the same tables, or the rows are not
	/// attributed to a module instance.
	/// </summary>
	public abstract class AquariusFunctionalTestsBaseReport : AquariusBaseReport
	{
		/// <summary>
		/// Both sections are assigned only in FinalizeReportTables and stay null until then, which
		/// is why the getters below fall back to empty sections.
		/// </summary>
		protected Section _summarySection;
		protected Section _testEquipmentSection;
		private readonly String _deviceName;

		// Assumption is that this List is always empty as CreateReport() is stateless.
		protected List<Section> _reportSections = new List<Section>();

		protected override bool HasSummarySection
		{
			get { return true; }
		}

		protected override String FrontPageTitle
		{
			get { return AquariusText.FunctionalTestReportTitle; }
		}

		protected override String ProcedureText
		{
			get { return string.Format(AquariusText.FunctionalTestReportProceedureText, _deviceName); }
		}

		/// <summary>
		/// Each entry becomes a subtest name that is looked up once per defined generator electrode
		/// instance. A fresh list is built on every read.
		/// </summary>
		protected virtual List<AquariusTest> GeneratorElectrodeTestList
		{
			get { return new List<AquariusTest> {AquariusTest.GeneratorElectrodeFunctional}; }
		}

		/// <summary>
		/// Every id here also needs a GeneratorElectrode case in GetModuleTypeFromTableId, or its
		/// tables resolve to ModuleType.None.
		/// </summary>
		protected virtual List<string> GeneratorElectrodeTableIds
		{
			get { return new List<string> { "GeneratorElectrodeFunctionalTest" }; }
		}

		public AquariusFunctionalTestsBaseReport(ICustomerReport customerReport, string deviceName = "")
			: base(customerReport, deviceName)
		{
			// Kept for ProcedureText, which formats it into the procedure description.
			_deviceName = deviceName;
		}

		public virtual void FinalizeReportTables()
		{
			Dictionary<ModuleType, List<IAquariusModule>> definedModules = GetDefinedModulesSerialNumbers();
			// Some tests appear under two types: BuretteRfid under DDrive and Burette, and
			// Terminal and TerminalV2 under Eva and Terminal. The same subtest string can
			// therefore be produced more than once.
			Dictionary<ModuleType, List<AquariusTest>> subTestsForModulesDictionary = new Dictionary<ModuleType, List<AquariusTest>>
			{
				{ModuleType.Eva, new List<AquariusTest> {
					AquariusTest.Usb, AquariusTest.EthernetInterface, AquariusTest.ActorBus, AquariusTest.SensorInput,
					AquariusTest.InternalStirrer, AquariusTest.SensorCable, AquariusTest.SensorCableAdditional, AquariusTest.Terminal,
					AquariusTest.TerminalV2, AquariusTest.GeneratorElectrodeInterface, AquariusTest.GeneratorInterfaceCable}},
				{ModuleType.DDrive, new List<AquariusTest> {
					AquariusTest.MovePiston, AquariusTest.PistonForce, AquariusTest.DDriveRfid, AquariusTest.BuretteRfid,
					AquariusTest.PistonStroke, AquariusTest.DDriveFunctionalTest, AquariusTest.LockingMechanism}},
				{ModuleType.GeneratorElectrode, GeneratorElectrodeTestList},
				{ModuleType.DSens, new List<AquariusTest> {AquariusTest.SensorCommunication, AquariusTest.SensorFunctional}},
				{ModuleType.Burette, new List<AquariusTest> {AquariusTest.RinseBurette, AquariusTest.BuretteRfid, AquariusTest.BuretteFunctionalTest}},
				{ModuleType.DPump, new List<AquariusTest> {AquariusTest.DPump, AquariusTest.FillAndDrain}},
				{ModuleType.Terminal, new List<AquariusTest> {AquariusTest.Terminal, AquariusTest.TerminalV2}}
			};

			List<string> subTestStringList = new List<string>();

			// Example: DSens defined with serials "S1" and an empty one gives "SensorCommunication
			// S1" and "SensorCommunication". An undefined type gives each bare test name once.
			foreach (KeyValuePair<ModuleType, List<AquariusTest>> subTestForModuleType in subTestsForModulesDictionary)
			{
				ModuleType moduleType = subTestForModuleType.Key;
				foreach (var subTest in subTestsForModulesDictionary[moduleType])
				{
					// if a type is defined, include test per module instance with instance reference included
					if (definedModules.ContainsKey(moduleType))
					{
						// check if there is more than one instance for a defined module
						foreach (var name in GetSerialNumbersOfModules(definedModules[moduleType]))
						{
							String formattedTestAndName = subTest.ToString();

							// an empty serial number is not appended
							if (name != String.Empty)
							{
								// a serial number has been defined.
								formattedTestAndName = formattedTestAndName + " " + name;
							}
							subTestStringList.Add(formattedTestAndName);
						}
						// Skips the bare-name fallback, so a defined type yields only per-instance
						// strings. A defined type with an empty module list contributes nothing
						// for this test.
						continue;
					}
					subTestStringList.Add(String.Format("{0}", subTest));
				}
			}

			//Creates a dictionary that lists what table IDs belongs to a given module type.
			Dictionary<ModuleType, List<string>> groupTestTableIdList = new Dictionary<ModuleType, List<string>>();
			// These ids must agree with the cases in GetModuleTypeFromTableId. Otherwise the
			// tables are collected but end up under ModuleType.None, with no defined instance.
			groupTestTableIdList.Add(ModuleType.Eva, new List<string>
			{
					"EvaTerminalTests", "EvaMainBoardInterfaceTests", "EvaDeviceBoardInterfaceTests",
					"EvaInternalStirrerTests", "EvaSensorCableTests", "EvaSensorCableAdditionalTests",
					"EvaGeneratorElectrodeInterfaceTest", "EvaGeneratorInterfaceCableTest"});
			groupTestTableIdList.Add(ModuleType.DDrive, new List<string> {"DDriveCheck", "DDrivePistonStroke"});
			groupTestTableIdList.Add(ModuleType.GeneratorElectrode, GeneratorElectrodeTableIds);
			groupTestTableIdList.Add(ModuleType.DSens,
				new List<string> {"DSensSensorCommunicationTest", "DSensPolarizedSensorFunctionalTest"});
			groupTestTableIdList.Add(ModuleType.Burette, new List<string> {"DBuretteCheck"});
			groupTestTableIdList.Add(ModuleType.DPump, new List<string> {"DPumpCheck"});
			// "EvaTerminalTests" is also listed under mainPcb. Both types being defined with the
			// same serial number, or both undefined, gives the same key twice: it is listed once.
			groupTestTableIdList.Add(ModuleType.Terminal, new List<string> { "EvaTerminalTests" });

			//Puts all report tables in a dictionary based on module type and serial number. 
			Dictionary<string, List<ICustomerReportItem>> groupTestReportItemList =
				new Dictionary<string, List<ICustomerReportItem>>();
			// Keys use the same "tableId serial" form as the subtest strings, so table ids read
			// from sections can be matched directly.
			foreach (KeyValuePair<ModuleType, List<string>> groupTestTableIds in groupTestTableIdList)
			{
				if (definedModules.ContainsKey(groupTestTableIds.Key))
				{
					//List of report items per serial number
					foreach (var name in GetTableIdsWithSerialNumbers(groupTestTableIds.Value,
						GetSerialNumbersOfModules(definedModules[groupTestTableIds.Key])))
					{
						// The indexer is used rather than Add, so a repeated key such as
						// EvaTerminalTests just gets a new empty list instead of throwing.
						groupTestReportItemList[name] = new List<ICustomerReportItem>();
					}
					continue;
				}

				foreach (var moduleType in groupTestTableIds.Value)
				{
					groupTestReportItemList[moduleType] = new List<ICustomerReportItem>();
				}
			}

			// Equipment tables are matched on the first space-separated word of their id, so
			// "Micrometer 42" counts as Micrometer. The first table seen for each full id is kept.
			String[] testEquipmentTableArray = new string[]
			{
				"SensorInterfaceTester", "Micrometer", "MicrometerAdapter", "ForceTestTool", "HomePositionTool", "DigitalMultimeter", "ResistorAdapterBox", "GeneratorInterfaceTester"
			};
			var testEquipmentTableDictionary = new Dictionary<string, ICustomerReportItem>();

			foreach (var moduleType in subTestStringList)
			{

				Section section = GetSectionUsingItemId(moduleType);

				foreach (ICustomerReportItem reportItem in GetReportTables(section))
				{
					String tableId = reportItem.getItemId();

					//if item is part of the group test dictionary, it will be added to the report items list for further processing.
					if (groupTestReportItemList.ContainsKey(tableId))
					{
						// The cast holds because GetReportTables returns only Table children. Rows
						// with the same table id from several subtest sections all pool into one
						// list.
						groupTestReportItemList[tableId].AddRange(GetTableRows((Table)reportItem));
					}
					else
					{
						//If the item is part of the remaining tables (in the testEquipmentTableArray) it will be added to the test equipment section's report item list.
						String[] item = tableId.Split(' ');
						if (item.Length > 0 && Array.IndexOf(testEquipmentTableArray, item[0]) > -1 && !testEquipmentTableDictionary.ContainsKey(tableId))
						{
							testEquipmentTableDictionary.Add(tableId, reportItem);
						}
					}
				}
			}
			// Rebuilt on each call from the equipment tables gathered above.
			_testEquipmentSection = new Section("TestEquipment", AquariusText.TestEquipment);

			foreach (KeyValuePair<string, ICustomerReportItem> itemToAdd in testEquipmentTableDictionary)
			{
				ICustomerReportItem item = itemToAdd.Value;
				_testEquipmentSection.addChild(ref item);
			}

			Section asFoundAndLeftResultSection =
				new Section("Summary", AquariusText.Summary);

			// Receives one data row per emitted module section, through
			// AddSummaryRowToSummaryTable.
			ICustomerReportItem summaryTable = TableBuilder.createTable("Summary", AquariusText.Summary,
				AquariusText.SerialNumber, AquariusText.SoftwareVersion, AquariusText.Status);
			asFoundAndLeftResultSection.addChild(ref summaryTable);

			// State carried across the loop: the section being filled, and the model name, serial,
			// version and results for its summary row. All of it is flushed when the section title
			// changes, and once more after the loop.
			Section currentSection = null;
			List<ExecutorResult> asFoundAsLeftResultList = new List<ExecutorResult>();
			String moduleName = String.Empty;
			String serialNumber = String.Empty;
			String softwareVersion = String.Empty;

			foreach (var k in groupTestReportItemList)
			{
				String moduleSerialNumber;
				// Mutates the list held in the dictionary rather than the dictionary itself, so
				// the enumeration stays valid.
				AddMissingRows(k.Key, k.Value);


				// A key with no rows even after padding produces no table, for example a
				// DBuretteCheck key with nothing collected.
				if (k.Value.Count < 1) continue;

				// Sorting by item id fixes the row order in the output. It also decides which item
				// supplies the column titles.
				List<ICustomerReportItem> sortedList = k.Value.OrderBy(x => x.getItemId()).ToList();

				int keyChildrenCount = sortedList[0].getNoOfChildren();
				String moduleTypeName = String.Empty;
				String moduleTypeSerialNumber = String.Empty;
				moduleSerialNumber = String.Empty;
				String moduleSoftwareVersion = string.Empty;

				// Example: "DDriveCheck 1234" gives module type DDrive and serial "1234". A bare
				// "DPumpCheck" leaves the serial empty.
				String[] keyItemIdSplit = k.Key.Split(' ');

				if (keyItemIdSplit.Length < 1) continue;

				ModuleType moduleType = this.GetModuleTypeFromTableId(keyItemIdSplit[0]);
				if (keyItemIdSplit.Length > 1)
				{
					moduleSerialNumber = keyItemIdSplit[1];
				}

				// An undefined type, or a serial with no matching module, gives null and leaves
				// the title empty, so such tables fall into an untitled section.
				IAquariusModule instance = definedModules.ContainsKey(moduleType)
					? definedModules[moduleType].FirstOrDefault(x => x.SerialNumber == moduleSerialNumber)
					: null;

				if (instance != null)
				{
					moduleSoftwareVersion = instance.SoftwareVersion;
					moduleTypeSerialNumber = instance.ModelName;
					// Example title: model "X" with serial "1234" gives "X – 1234". An empty
					// serial or "n/a" gives just "X".
					if (moduleSerialNumber != String.Empty && moduleSerialNumber != "n/a")
					{
						moduleTypeName = instance.ModelName + " – " + moduleSerialNumber;
					}
					else
					{
						moduleTypeName = instance.ModelName;
					}
				}

				// Only consecutive keys with an equal title share a section. A title that
				// reappears after a different one opens a new section and a new summary row.
				if (currentSection != null && currentSection.getTitle() != moduleTypeName)
				{
					AddSummaryRowToSummaryTable((Table)summaryTable, moduleName, serialNumber, softwareVersion, asFoundAsLeftResultList);
					_reportSections.Add(currentSection);
					currentSection = null;
				}

				if (currentSection == null)
				{
					// moduleTypeSerialNumber holds the model name, which becomes the summary row's
					// module column.
					currentSection = new Section(String.Empty, moduleTypeName);
					moduleName = moduleTypeSerialNumber;
					serialNumber = moduleSerialNumber;
					softwareVersion = moduleSoftwareVersion;
					asFoundAsLeftResultList.Clear();
				}

				List<String> columnTitles = new List<string>();

				// Column titles come from the children of the lowest-id item. Only the first table
				// in a section carries the FunctionalTests title, decided by whether the section
				// has children yet.
				for (int index = 0; index < keyChildrenCount; index++)
				{
					columnTitles.Add(sortedList[0].getChild(index).getTitle());
				}

				// Return columnLabelRow for first param
				ICustomerReportItem reportTable = TableBuilder.createTable(String.Empty, currentSection.getNoOfChildren() == 0 ? AquariusText.FunctionalTests : String.Empty, columnTitles.ToArray());

				foreach (ICustomerReportItem reportItem in sortedList)
				{
					Row row = reportItem as Row;
					// Column label rows are dropped because the new table already has its own
					// titles from the lowest-id item.
					if (row == null || IsColumnLabelRow(row)) continue;
					int resultIndex = 0;

					// Subsystem tests returning result + specification
					if (row.getNoOfChildren() == 2)
					{
						resultIndex = 1;
					}
					// Gain test returning result + specification + remark + date
					else if (row.getNoOfChildren() == 4)
					{
						resultIndex = 3;
					}

					if (resultIndex != 0)
					{

						String result = row.getChild(resultIndex).getValue();
						if (result == BalanceText.ChecklistResultPass)
						{
							asFoundAsLeftResultList.Add(ExecutorResult.Passed);
						}
						else if (result == BalanceText.NA)
						{
							asFoundAsLeftResultList.Add(ExecutorResult.NotAvailable);
						}
						else if (result == BalanceText.ChecklistResultFail)
						{
							asFoundAsLeftResultList.Add(ExecutorResult.Failed);
						}
					}

					{ ICustomerReportItem dataRow = row; reportTable.addChild(ref dataRow); }
				}
				currentSection.addChild(ref reportTable);
			}

			// Flushes the last open section, which no title change would otherwise close.
			if (currentSection != null)
			{
				AddSummaryRowToSummaryTable((Table)summaryTable, moduleName, serialNumber, softwareVersion, asFoundAsLeftResultList);
				_reportSections.Add(currentSection);
			}

			_summarySection = asFoundAndLeftResultSection;
		}

		protected override List<Section> GetMergedAsFoundAsLeftSections(ICustomerReportItem content, Dictionary<object, int> lastAsFoundIndex, Dictionary<object, int> lastAsLeftIndex)
		{
			// Ignores its arguments and returns the sections accumulated by FinalizeReportTables.
			return _reportSections;
		}

		protected override Section CreateSectionBeforeRemarks(int startIndexOfSection)
		{
			// Returns an empty placeholder when FinalizeReportTables has not run.
			return _testEquipmentSection ?? new Section("", "");
		}

		protected override Section CreateSummarySection(Dictionary<object, ExecutorResult> asFoundResults, Dictionary<object, ExecutorResult> asLeftResults)
		{
			return _summarySection ?? new Section("", "");
		}

		protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
		{
			return new AquariusFunctionalTestsReportXmlGenerator(filename, inReport);
		}

		protected List<ICustomerReportItem> GetReportTables(Section section)
		{
			List<ICustomerReportItem> items = new List<ICustomerReportItem>();
			// Keeps only Table children and drops any other item kind.
			for (int index = 0; index < section.getNoOfChildren(); index++)
			{
				var childAsTable = section.getChild(index) as Table;
				if (childAsTable != null) items.Add(childAsTable);
			}

			return items;
		}

		protected virtual List<ICustomerReportItem> GetTableRows(Table table)
		{
			List<ICustomerReportItem> items = new List<ICustomerReportItem>();
			// Keeps only Row children, including a column label row if the table holds one.
			for (int index = 0; index < table.getNoOfChildren(); index++)
			{
				var childAsRow = table.getChild(index) as Row;
				if (childAsRow != null) items.Add(childAsRow);
			}
			return items;
		}

		protected virtual List<String> GetSerialNumbersOfModules(List<IAquariusModule> moduleList)
		{
			List<String> serialNumberList = new List<string>();
			// Serials are returned in module order, and duplicates are kept.
			foreach (IAquariusModule module in moduleList)
			{
				serialNumberList.Add(module.SerialNumber);
			}
			return serialNumberList;
		}

		protected List<string> GetTableIdsWithSerialNumbers(List<string> tableIds, List<string> serialNumbers)
		{
			List<string> combinedTableIds = new List<string>();
			// The output is ordered by serial, then by table id. Ids ["x","y"] with serials
			// ["A","B"] give "x A", "y A", "x B", "y B". An empty serial leaves the id bare.
			foreach (string serialnumber in serialNumbers)
			{
				foreach (string tableId in tableIds)
				{
					string combinedTableId = tableId;
					if (serialnumber != string.Empty)
					{
						combinedTableId = combinedTableId + " " + serialnumber;
					}
					combinedTableIds.Add(combinedTableId);
				}
			}
			return combinedTableIds;
		}

		//Since unique tableId's may contain modulename and serial number, this is used to determine the module type by tableId.
		protected virtual ModuleType GetModuleTypeFromTableId(string tableId)
		{
			// Receives only the part before the first space, so serial suffixes have no effect on
			// the result.
			switch (tableId)
			{
				case "EvaTerminalTests":
				case "EvaMainBoardInterfaceTests":
				case "EvaDeviceBoardInterfaceTests":
				case "EvaInternalStirrerTests":
				case "EvaSensorCableTests":
				case "EvaSensorCableAdditionalTests":
				case "EvaGeneratorElectrodeInterfaceTest":
				case "EvaGeneratorInterfaceCableTest":
					return ModuleType.Eva;
				case "DDriveCheck":
				case "DDrivePistonStroke":
					return ModuleType.DDrive;
				case "GeneratorElectrodeInterfaceTest":
				case "GeneratorElectrodeFunctionalTest":
					return ModuleType.GeneratorElectrode;
				case "DSensSensorCommunicationTest":
				case "DSensPolarizedSensorFunctionalTest":
					return ModuleType.DSens;
				case "DBuretteCheck":
					return ModuleType.Burette;
				case "DPumpCheck":
					return ModuleType.DPump;
				default:
					// Ids not listed here, such as equipment or Terminal-only keys, map to None
					// and have no defined instance.
					return ModuleType.None;
			}
		}


		//Adds summary to the summary table for an module type.
		protected void AddSummaryRowToSummaryTable(Table table, string moduleName, string serialNumber, string softwareVersion, List<ExecutorResult> resultList)
		{
			// Work out overall as found/left result
			String result;
			// Failed outranks Passed, and Passed outranks N/A. For example, [Passed, NotAvailable]
			// gives Pass, and an empty list gives N/A.
			if (resultList.Contains(ExecutorResult.Failed))
			{
				result = BalanceText.ChecklistResultFail;
			}
			else if (resultList.Contains(ExecutorResult.Passed))
			{
				result = BalanceText.ChecklistResultPass;
			}
			else
			{
				result = BalanceText.NA;
			}
			TableBuilder.addDataRowToTable(table, String.Empty, moduleName, serialNumber, softwareVersion, result);
		}

		// Adds missing rows to all tables in the summary report.
		protected virtual void AddMissingRows(string tableId, List<ICustomerReportItem> rowList)
		{
			// The template is looked up with the full key, including any serial suffix. A null
			// template leaves the list unchanged.
			Table table = AquariusTableHelper.GetReportTableWithNaResult(tableId);
			if (table == null) return;
			// just copy all rows if we have no result at all for the test.

			if (rowList.Count < 1)
			{
				// DBuretteCheck keys with no results stay empty, so the caller's count check drops
				// them.
				if (!tableId.StartsWith("DBuretteCheck"))
				{
					rowList.AddRange(GetTableRows(table));
				}

				return;
			}

			int rows = table.getNoOfChildren();
			// Starts at 1, skipping the template's first child. Missing subtests are appended as
			// the template's own row objects.
			for (int index = 1; index < rows; index++)
			{
				ICustomerReportItem row = table.getChild(index);
				String rowId = row.getItemId();
				// True when some collected row already has this id, so the collected row is kept
				// and the template row is skipped.
				if (!rowList.All(x => x.getItemId() != rowId)) continue;

				// We didnt run this subtest, copy the one we created above.
				rowList.Add(row);
			}
		}
	}
}
