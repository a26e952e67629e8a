/*
 * Turns the recorded content of a maintenance run into the customer report: per-module sections
 * with functional-test, checklist and adjustment tables, a summary table, a test equipment section
 * and a replaced-parts section. ContentItem holds the run's sections in order, and
 * "WorkflowControl" marker sections split it into phases: sections before the first marker are as
 * found, then come cleaning and as left, and later phases are repeats after adjustments.
 * FinalizeReportTables drives the build, with GetTableRows and GetFunctionalTestsTableRows pairing
 * as-found rows with as-left rows. GetMaintenanceResults walks the sections backwards and folds
 * their results per phase, with Failed outranking Passed. GetInspectedParts separately maps
 * checklist rows that carry a chosen option to spare-part names.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.ServiceModel;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.Style.Converter;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators
{
    /// <summary>
    /// Maintenance form of the functional test report. It replaces the base class's section lookup,
    /// row building and n/a row filling, so that check-module tables carry an as-found and an
    /// as-left result. It also adds phase-based result collection for the summary table.
    /// </summary>
    public abstract class AquariusMaintenanceBaseReport : AquariusFunctionalTestsBaseReport
    {
        /// <summary>
        /// Combined result of the main device interface tests (Usb, ActorBus, SensorInput,
        /// EthernetInterface, InternalStirrer, SensorCable), folded in GetFunctionalTestResult in
        /// every phase where that method runs; once Failed, it stays Failed. GetMaintenanceResults
        /// stores it as "MainDevice AsLeft". Nothing in this class resets it, so it carries over
        /// from one GetMaintenanceResults call to the next on the same instance.
        /// </summary>
        private ExecutorResult _evaResult;

        #region template method overrides

        protected override string FrontPageTitle
        {
            get
            {
                return AquariusText.PreventiveMaintenanceTitle;
            }
        }

        #endregion

        #region parts

        /// <summary>
        /// Maps a visual-check description (a text resource) to a spare-part format string, which
        /// GetPartName fills with a serial number. Descriptions shared by several module types are
        /// resolved in GetPartName before this lookup. The collection initializer calls Add, so two
        /// keys with the same text would throw when the report object is constructed.
        /// </summary>
        private readonly Dictionary<string, string> PartsConversion = new Dictionary<string, string>
        {
            { AquariusText.PowerSupplyIsOriginal, AquariusText.SparePartEvaPowerSupply },
            { AquariusText.TopCoverHasNoDamage, AquariusText.SparePartEvaTopCover },
            { AquariusText.TitrationArmHasNoDamage, AquariusText.SparePartEvaTitrationArm },
            { AquariusText.KarlFischerCellCanBeSealed, AquariusText.SparePartEvaKarlFisherCell },
            { AquariusText.DryingTubeIsFilled, AquariusText.SparePartEvaDryingTube },
            { AquariusText.SocketsOnTheBackHaveNoDamage, AquariusText.SparePartEvaSocketPcb },
            { AquariusText.TerminalHasNoDamage, AquariusText.SparePartEvaTerminal },
            { AquariusText.TerminalCoverHasProperVisibility, AquariusText.SparePartEvaTerminalCover },
            { AquariusText.DisconnectAndRemoveBurette, AquariusText.SparePartDdriveMounting },
            { AquariusText.SocketsOnBackHaveNoDamage, AquariusText.SparePartDdriveSocketPcb },
            { AquariusText.BuretteLockHasNoDamage, AquariusText.SparePartDdriveBuretteMechanism },
            { AquariusText.PistonRodHasNoDamage, AquariusText.SparePartDdrivePistonRod },
            { AquariusText.ScraperHasNoDamage, AquariusText.SparePartDdriveScraperRing },
            { AquariusText.InternalMechanicsHaveNoDamage, AquariusText.SparePartDdriveMechanism },
            { AquariusText.OpticalSensorsAreNotDirty, AquariusText.SparePartDdriveOpticalSensor },
            { AquariusText.HousingIncludingGearHasNoDamage, AquariusText.SparePartBuretteHousing },
            { AquariusText.ValueHeadHasNoDamage, AquariusText.SparePartBuretteValve },
            { AquariusText.RotaryEncoderHaasNoDamage, AquariusText.SparePartBuretteEncoder },
            { AquariusText.CylinderAdapterHasNoDamage, AquariusText.SparePartBuretteCyclinder },
            { AquariusText.CenteringRingHasNoDamage, AquariusText.SparePartBuretteCenteringRing },
            { AquariusText.GlassCylinderHasNoDamage, AquariusText.SparePartBuretteGlassCylinder },
            { AquariusText.PistonHasNoDamage, AquariusText.SparePartBurettePiston },
            { AquariusText.BuretteParkingStationHasNoDamage, AquariusText.SparePartBuretteParkingStation },
            { AquariusText.FlatSealHasNoDamage, AquariusText.SparePartBuretteFlatSeal },
            { AquariusText.SuctionAndDispensingTubesHaveNoDamage, AquariusText.SparePartBuretteSuctionDispensingTubes },
            { AquariusText.SocketHasNoDamage, AquariusText.SparePartDsensSocket },
            { AquariusText.ORingHasNoDamage, AquariusText.SparePartDsensOring },
            { AquariusText.SensorHeadHasNoDamage, AquariusText.SparePartDsensSensorHead },
            { AquariusText.GlassShaftHasNoDamage, AquariusText.SparePartDsensGlassShaft },
            { AquariusText.PinsHaveNoDamage, AquariusText.SparePartDsensPins },
            { AquariusText.DisconnectAndRemoveSolventPump, AquariusText.SparePartDpumpMounting },
            { AquariusText.DryingTubesHasNoDamage, AquariusText.SparePartDpumpDryingTubes },
            { AquariusText.SocketsAndTubeConnectorsHaveNoDamge , AquariusText.SparePartDpumpSocketPcb },
            { AquariusText.TubesHaveNoDamage, AquariusText.SparePartDpumpTubes },
            { AquariusText.ORingsAndFlatSealsHaveNoDamage, AquariusText.SparePartDpumpOring },
            { AquariusText.BottleAdaptersAreProperlySealed, AquariusText.SparePartDpumpBottleAdapter },
            { AquariusText.WasteAndSolventBottlesAreConnected, AquariusText.SparePartDpumpBottle },
            { AquariusText.GlassIsUndamaged, AquariusText.SparePartGeneratorElectrodeGlass },
            { AquariusText.DiaphragmIsUndamaged, AquariusText.SparePartGeneratorElectrodeDiaphragm },
            { AquariusText.AnodeIsUndamaged, AquariusText.SparePartGeneratorElectrodeAnode },
            { AquariusText.CathodeIsUndamaged, AquariusText.SpartPartGeneratorElectrodeCathode },
        };

        #endregion

        #region constructor

        public AquariusMaintenanceBaseReport(ICustomerReport customerReport, string deviceName = "") : base(customerReport, deviceName) { }

        #endregion

        #region template method implementations

        /// <summary>
        /// Scans from the last child back, so the latest section whose id equals the enum name
        /// wins. Returns -1 when nothing matches or there is no content.
        /// </summary>
        protected override int GetControlIndex(TypeOfControl typeOfControl)
        {
            if (ContentItem != null)
            {
                for (int index = ContentItem.getNoOfChildren() - 1; index >= 0; index--)
                {
                    if (ContentItem.getChild(index).getItemId() == typeOfControl.ToString())
                    {
                        return index;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the latest top-level section whose id equals itemId exactly. When nothing
        /// matches, it returns a new empty Section instead of null, so callers can read its
        /// children and simply get none. The match is cast to Section, which throws if that child
        /// is some other item type.
        /// </summary>
        protected override Section GetSectionUsingItemId(string itemId)
        {
            if (ContentItem != null)
            {
                int noOfChildren = ContentItem.getNoOfChildren();
                int indexOfSection = noOfChildren - 1;
                int stopAt = noOfChildren;

                for (; indexOfSection >= 0; indexOfSection--)
                {
                    if (ContentItem.getChild(indexOfSection).getItemId() == itemId)
                    {
                        stopAt = indexOfSection;
                        break;
                    }
                }

                // stopAt stays equal to noOfChildren when the loop finds nothing, so this test
                // separates found from not found.
                if (stopAt < noOfChildren)
                {
                    return (Section)ContentItem.getChild(stopAt);
                }
            }

            return new Section("", "");
        }

        /// <summary>
        /// Fills _reportSections, _testEquipmentSection and _summarySection. The steps are: list
        /// the section ids to read, gather rows for each expected table id, fill n/a rows, then
        /// emit one section per module title with its tables, checklists and adjustments. A summary
        /// row is written each time a section closes.
        /// </summary>
        public override void FinalizeReportTables()
        {
            // Defined modules by type. Each entry has SerialNumber, ModelName and SoftwareVersion,
            // which are read below to name sections and fill summary rows.
            var modules = GetDefinedModulesSerialNumbers();

            // Test section ids read for each module type. BuretteRfid, Terminal and TerminalV2 are
            // listed under two types, so the same id can be produced twice.
            var moduleTestList = new Dictionary<ModuleType, List<AquariusTest>>
            {
                { ModuleType.Eva, new List<AquariusTest>{ AquariusTest.Usb, AquariusTest.EthernetInterface, AquariusTest.ActorBus, AquariusTest.SensorInput, AquariusTest.InternalStirrer, AquariusTest.SensorCable, AquariusTest.SensorCableAdditional, AquariusTest.Terminal, AquariusTest.TerminalV2, AquariusTest.GeneratorElectrodeInterface } },
                { ModuleType.DDrive, new List<AquariusTest>{ AquariusTest.MovePiston, AquariusTest.PistonForce, AquariusTest.DDriveRfid, AquariusTest.BuretteRfid, AquariusTest.PistonStroke, AquariusTest.DDriveFunctionalTest, AquariusTest.LockingMechanism } },
                { ModuleType.DSens, new List<AquariusTest>{ AquariusTest.SensorCommunication, AquariusTest.SensorFunctional } },
                { ModuleType.Burette, new List<AquariusTest>{ AquariusTest.RinseBurette, AquariusTest.BuretteRfid, AquariusTest.BuretteFunctionalTest } },
                { ModuleType.DPump, new List<AquariusTest>{ AquariusTest.DPump, AquariusTest.FillAndDrain } },
                { ModuleType.Terminal, new List<AquariusTest>{ AquariusTest.Terminal, AquariusTest.TerminalV2 } },
                { ModuleType.GeneratorElectrode, GeneratorElectrodeTestList }
            };

            var listOfSummaryRows = new List<string>();

            // Builds the section ids to read. For DDrive modules with serials "12" and "34",
            // MovePiston gives "MovePiston 12" and "MovePiston 34". A module with an empty serial
            // gives plain "MovePiston", and so does a type with no defined module.
            foreach (var moduleSerialNumber in moduleTestList)
            {
                ModuleType testModuleType = moduleSerialNumber.Key;

                foreach (var test in moduleTestList[testModuleType])
                {
                    if (modules.ContainsKey(testModuleType))
                    {
                        foreach (var module in GetSerialNumbersOfModules(modules[testModuleType]))
                        {
                            string row = test.ToString();

                            if (module != string.Empty)
                            {
                                row += " " + module;
                            }

                            listOfSummaryRows.Add(row);
                        }
                    }
                    else
                    {
                        listOfSummaryRows.Add(string.Format("{0}", test));
                    }
                }
            }

            // Table ids expected in those sections, per module type. For defined modules the ids
            // are expanded with serial numbers. Later code reads each id as "<table> <serial>" by
            // splitting at the space.
            var tablesToFind = new Dictionary<ModuleType, List<string>>();
            tablesToFind.Add(ModuleType.Eva, new List<string>() { "EvaTerminalTests", "EvaMainBoardInterfaceTests", "EvaDeviceBoardInterfaceTests", "EvaInternalStirrerTests", "EvaSensorCableTests", "EvaSensorCableAdditionalTests", "EvaGeneratorElectrodeInterfaceTest", "EvaGeneratorInterfaceCableTest" });
            tablesToFind.Add(ModuleType.DDrive, new List<string>() { "DDriveCheck", "DDrivePistonStroke" });
            tablesToFind.Add(ModuleType.DSens, new List<string>() { "DSensSensorCommunicationTest", "DSensPolarizedSensorFunctionalTest" });
            tablesToFind.Add(ModuleType.Burette, new List<string>() { "DBuretteCheck" });
            tablesToFind.Add(ModuleType.DPump, new List<string>() { "DPumpCheck" });
            tablesToFind.Add(ModuleType.Terminal, new List<string>() { "EvaTerminalTests" });
            tablesToFind.Add(ModuleType.GeneratorElectrode, GeneratorElectrodeTableIds);

            // Keyed by table id; collects rows from every section that holds a table with that id.
            // The section loop below walks these keys in dictionary enumeration order, and
            // IsNextTable counts positions in the same order, so each module's tables need to sit
            // together.
            var tables = new Dictionary<string, List<ICustomerReportItem>>();
            foreach (var moduleTables in tablesToFind)
            {
                if (modules.ContainsKey(moduleTables.Key))
                {
                    foreach (var table in GetTableIdsWithSerialNumbers(moduleTables.Value, GetSerialNumbersOfModules(modules[moduleTables.Key])))
                    {
                        // The indexer, not Add, is used here, so an id listed under two types
                        // (EvaTerminalTests under Eva and Terminal) is reset to an empty list
                        // instead of throwing.
                        tables[table] = new List<ICustomerReportItem>();
                    }
                }
                else
                {
                    foreach (var table in moduleTables.Value)
                    {
                        tables[table] = new List<ICustomerReportItem>();
                    }
                }
            }

            // Tables whose id starts with one of these words, such as "Micrometer 5", are tool
            // tables. Each is copied once per id into the test equipment section.
            var toolSections = new string[] { "SensorInterfaceTester", "Micrometer", "MicrometerAdapter", "ForceTestTool", "HomePositionTool", "DigitalMultimeter", "ResistorAdapterBox", "GeneratorInterfaceTester" };
            var testEquipmentTables = new Dictionary<string, ICustomerReportItem>();

            // go through all the sections
            foreach (string summaryRow in listOfSummaryRows)
            {
                // An id with no section gives an empty Section, which contributes no tables.
                Section section = GetSectionUsingItemId(summaryRow);
                foreach (var table in GetReportTables(section))
                {
                    string tableId = table.getItemId();
                    if (tables.ContainsKey(tableId))
                    {
                        // Tables with as-found results are rebuilt by this class's GetTableRows,
                        // which merges as-found and as-left data. Other tables keep the base row
                        // handling.
                        if (HasAsFoundFunctionalTests(tableId))
                        {
                            tables[tableId].AddRange(GetTableRows((Table)table));
                        }
                        else
                        {
                            tables[tableId].AddRange(base.GetTableRows((Table)table));
                        }
                    }
                    else
                    {
                        string[] tableSectionString = tableId.Split(' ');

                        if (tableSectionString.Length > 0 && Array.IndexOf(toolSections, tableSectionString[0]) > -1 && !testEquipmentTables.ContainsKey(tableId))
                        {
                            // tables with test equipment
                            testEquipmentTables.Add(tableId, table);
                        }
                    }
                }
            }

            // build test equipment section
            _testEquipmentSection = new Section("TestEquipment", AquariusText.TestEquipment);
            // Tool tables appear in the order they were first met.
            foreach (var testEquipment in testEquipmentTables)
            {
                var table = testEquipment.Value;
                _testEquipmentSection.addChild(ref table);
            }

            var outputSummarySectionTitle = new Section("Summary", AquariusText.Summary);

            // Summary rows are appended below, each time a module section is closed.
            var summaryTable = TableBuilder.createTable("Summary", SummaryTableTitle, GetSummaryFunctionalTestColumns().ToArray());

            outputSummarySectionTitle.addChild(ref summaryTable);

            // State of the section being built. moduleName, serialNumber and softwareVersion are
            // captured when a section opens and used for its summary row when it closes.
            // moduleType and currentModuleSerialNumber track the module whose checklists were
            // added last.
            Section currentSection = null;

            string moduleName = string.Empty;
            string serialNumber = string.Empty;
            string softwareVersion = string.Empty;
            ModuleType moduleType = ModuleType.None;

            // Results of all phases, computed once and shared by every summary row.
            var results = GetMaintenanceResults();
            string currentModuleSerialNumber = null;

            foreach (var table in tables)
            {
                string moduleSerialNumber;

                // n/a rows are added before the emptiness test, so a table with no recorded rows
                // can still be shown. Tables that stay empty are skipped.
                AddMissingRows(table.Key, table.Value);

                if (table.Value.Count < 1)
                {
                    continue;
                }

                // Rows are sorted by item id. The first row's cell count sets the column count for
                // tables that copy their titles.
                List<ICustomerReportItem> rows = table.Value.OrderBy(x => x.getItemId()).ToList();
                int rowColumns = rows[0].getNoOfChildren();

                string sectionTitle = string.Empty;
                string moduleText = string.Empty;

                moduleSerialNumber = string.Empty;
                string currentVersion = string.Empty;

                // Example: key "DDriveCheck 12" gives the type from "DDriveCheck" and the serial
                // "12". A Terminal key's serial is replaced by "n/a", so its module is found only
                // if it was stored with serial "n/a", and its section title never shows a serial.
                var tableKey = table.Key.Split(' ');
                if (tableKey.Length >= 1)
                {
                    ModuleType currentModuleType = GetModuleTypeFromTableId(tableKey[0]);

                    if (tableKey.Length > 1)
                    {
                        moduleSerialNumber = tableKey[1];

                        if (currentModuleType == ModuleType.Terminal)
                        {
                            moduleSerialNumber = "n/a";
                        }
                    }

                    // With no matching module, the title, model name and version stay empty.
                    var module = modules.ContainsKey(currentModuleType) ? modules[currentModuleType].FirstOrDefault(x => x.SerialNumber == moduleSerialNumber) : null;

                    if (module != null)
                    {
                        currentVersion = module.SoftwareVersion;

                        moduleText = module.ModelName;

                        if (moduleSerialNumber != string.Empty && currentModuleType != ModuleType.Terminal)
                        {
                            sectionTitle = module.ModelName + " – " + moduleSerialNumber;
                        }
                        else
                        {
                            sectionTitle = module.ModelName;
                        }
                    }

                    // Consecutive tables with the same title share one section. When the title
                    // changes, the open section is closed: its summary row uses the values
                    // captured when it opened, and the section is appended to _reportSections.
                    if (currentSection != null && currentSection.getTitle() != sectionTitle)
                    {
                        AddSummaryRowToSummaryTable((Table)summaryTable, moduleType, moduleName, serialNumber, softwareVersion, results);
                        _reportSections.Add(currentSection);
                        currentSection = null;
                    }

                    if (currentSection == null)
                    {
                        currentSection = new Section("", sectionTitle);
                        moduleName = moduleText;
                        serialNumber = moduleSerialNumber;
                        softwareVersion = currentVersion;
                    }

                    string tableId = "";
                    List<string> columnTitles = new List<string>();

                    // Check tables get two fixed columns, as found and as left, matching the two
                    // cells per row that GetTableRows builds. Other tables take their column
                    // titles from the cells of their first row.
                    if (HasAsFoundFunctionalTestsColumn(table.Key))
                    {
                        tableId = "AsFoundAsLeft";
                        columnTitles.Add(BalanceText.AsFoundWithoutQuotes);
                        columnTitles.Add(BalanceText.AsLeftWithoutQuotes);
                    }
                    else
                    {
                        for (int column = 0; column < rowColumns; column++)
                        {
                            columnTitles.Add(rows[0].getChild(column).getTitle());
                        }
                    }

                    // Only the first table in a section carries the functional tests title.
                    var reportTable = TableBuilder.createTable(tableId, currentSection.getNoOfChildren() == 0 ? AquariusText.FunctionalTests : string.Empty, columnTitles.ToArray());

                    foreach (var row in rows)
                    {
                        // Column-label rows and non-row items are skipped, because the column
                        // titles were set when the table was created.
                        if (!(row is Row) || IsColumnLabelRow(row))
                        {
                            continue;
                        }

                        { ICustomerReportItem dataRow = (Row)row; reportTable.addChild(ref dataRow); }
                    }

                    // Tables with as-found results are placed before the checklists. A DDriveCheck
                    // table directly followed by its DDrivePistonStroke table skips the rest of
                    // the loop body. For a DDrive the order therefore becomes: check table, piston
                    // stroke table, visual checks, cleaning, adjustments.
                    if (HasAsFoundFunctionalTests(table.Key))
                    {
                        currentSection.addChild(ref reportTable);

                        if (IsNextTable(tables, table.Key, "DDrivePistonStroke"))
                        {
                            continue;
                        }
                    }

                    // Checklist tables are added once per module, when the type or serial differs
                    // from the module handled last. Each one is added only if it has a data row.
                    if (moduleType != currentModuleType || currentModuleSerialNumber != moduleSerialNumber)
                    {
                        var prefix = GetPrefix(currentModuleType);

                        ICustomerReportItem visualChecks = GetChecklistTable(prefix + "VisualChecks", moduleSerialNumber, AquariusText.VisualChecks, AquariusText.Check, BalanceText.Result);

                        ICustomerReportItem cleaning = GetChecklistTable(prefix + "Cleaning", moduleSerialNumber, BalanceText.Cleaning, AquariusText.CleaningTask, BalanceText.Result);

                        if (HasAnyRow(visualChecks))
                        {
                            currentSection.addChild(ref visualChecks);
                        }

                        if (HasAnyRow(cleaning))
                        {
                            currentSection.addChild(ref cleaning);
                        }

                        moduleType = currentModuleType;
                        currentModuleSerialNumber = moduleSerialNumber;
                    }

                    // All other tables follow the checklists. When the next table is the module's
                    // second test table (DSens functional, DDrive piston stroke or generator
                    // electrode functional), the adjustments wait for that table, so they come
                    // last in the section.
                    if (!HasAsFoundFunctionalTests(table.Key))
                    {
                        currentSection.addChild(ref reportTable);
                        if (IsNextTable(tables, table.Key, "DSensPolarizedSensorFunctionalTest") || IsNextTable(tables, table.Key, "DDrivePistonStroke") || IsNextTable(tables, table.Key, "GeneratorElectrodeFunctionalTest"))
                        {
                            continue;
                        }
                    }

                    // Only DDrive, DSens and GeneratorElectrode have adjustment tables.
                    if (HasAdjustmentsTable(currentModuleType))
                    {
                        ICustomerReportItem adjustments = GetAdjustmentTable(currentModuleType, moduleSerialNumber);

                        if (HasAnyRow(adjustments))
                        {
                            currentSection.addChild(ref adjustments);
                        }
                    }
                }
            }

            // The last open section was never closed by a title change, so it is closed here.
            if (currentSection != null)
            {
                AddSummaryRowToSummaryTable((Table)summaryTable, moduleType, moduleName, serialNumber, softwareVersion, results);
                _reportSections.Add(currentSection);
            }

            // Replaced parts come from sections whose id contains "ReplacedParts". The section is
            // added only when at least one row exists.
            ICustomerReportItem replacedPartsTable = GetTable("ReplacedParts", "", AquariusText.ReplacedPart, AquariusText.PartNumber);
            if (HasAnyRow(replacedPartsTable))
            {
                var replacedSection = new Section("", AquariusText.ReplacedPartsTitle);
                replacedSection.addChild(ref replacedPartsTable);

                _reportSections.Add(replacedSection);
            }

            _summarySection = outputSummarySectionTitle;
        }

        /// <summary>
        /// Counts only Row children that are not column labels, so a table holding just its header
        /// is treated as empty.
        /// </summary>
        private bool HasAnyRow(ICustomerReportItem table)
        {
            for (int index = 0; index < table.getNoOfChildren(); index++)
            {
                var child = table.getChild(index);
                
                if (!(IsColumnLabelRow(child)) && child is Row)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// These are substring tests, so serial-suffixed ids such as "DPumpCheck 7" match. These
        /// tables show one as-found column and one as-left column.
        /// </summary>
        protected virtual bool HasAsFoundFunctionalTestsColumn(string tableId)
        {
            return tableId.Contains("DDriveCheck") || tableId.Contains("DBuretteCheck") || tableId.Contains("DPumpCheck");
        }

        /// <summary>
        /// Piston stroke tables are also merged from as-found and as-left data, but they keep their
        /// own column titles.
        /// </summary>
        protected virtual bool HasAsFoundFunctionalTests(string tableId)
        {
            return HasAsFoundFunctionalTestsColumn(tableId) || tableId.Contains("DDrivePistonStroke");
        }

        /// <summary>
        /// Keep in line with the module types that GetAdjustmentTable fills.
        /// </summary>
        private bool HasAdjustmentsTable(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.DDrive:
                case ModuleType.DSens:
                case ModuleType.GeneratorElectrode:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Prefix for checklist section ids and summary keys, as in "DDriveVisualChecks". Terminal
        /// and any other unlisted type get "/x".
        /// </summary>
        private string GetPrefix(ModuleType moduleType)
        {
            string prefix = "/x";

            switch (moduleType)
            {
                case ModuleType.Eva:
                    prefix = "MainDevice";
                    break;
                case ModuleType.DDrive:
                    prefix = "DDrive";
                    break;
                case ModuleType.DSens:
                    prefix = "DSens";
                    break;
                case ModuleType.Burette:
                    prefix = "Burette";
                    break;
                case ModuleType.DPump:
                    prefix = "DPump";
                    break;
                case ModuleType.GeneratorElectrode:
                    prefix = "GeneratorElectrode";
                    break;
            }

            return prefix;
        }

        /// <summary>
        /// Compares positions in insertion order: the last key containing current wins, and the target
        /// counts only as the key right after it, so with several modules it is the same module's table.
        /// currentIndex starts at -3 rather than -1, so that a missing current (-3) and a missing
        /// target (-1, giving -2) never compare equal.
        /// </summary>
        private bool IsNextTable(Dictionary<string, List<ICustomerReportItem>> tables, string current, string target)
        {
            int currentIndex = -3;
            int targetIndex = -1;

            int counter = 0;
            foreach (var row in tables)
            {
                if (row.Key.Contains(current))
                {
                    currentIndex = counter;
                }

                // The target is taken only at the position right after the latest current match.
                // Example: with keys "DSensSensorCommunicationTest 5" then
                // "DSensPolarizedSensorFunctionalTest 5" and current the first key, currentIndex
                // is 0 and targetIndex 1, so the result is true. With the two keys swapped,
                // targetIndex stays -1 and the result is false.
                if (row.Key.Contains(target) && counter == currentIndex + 1)
                {
                    targetIndex = counter;
                }

                counter++;
            }

            if (currentIndex == (targetIndex - 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The cell count of the first Row child picks the layout. With two cells, each test gives
        /// one row holding the latest as-found and as-left values, found by row title. With four
        /// cells, each test gives up to two rows, each copying all cells of the matching rows, and
        /// the label row is placed once at the top. Any other count, or no Row at all, produces no
        /// rows.
        /// </summary>
        protected override List<ICustomerReportItem> GetTableRows(Table table)
        {
            var rows = new List<ICustomerReportItem>();

            int tableColumns = 0;

            for (int row = 0; row < table.getNoOfChildren(); row++)
            {
                var customerRow = table.getChild(row) as Row;

                if (customerRow != null)
                {
                    tableColumns = customerRow.getNoOfChildren();
                    break;
                }
            }

            var labelRow = new Row("", "");

            for (int row = 0; row < table.getNoOfChildren(); row++)
            {
                var buffRow = table.getChild(row);

                // Column-label rows are remembered rather than output. The last one seen is the
                // label row used in the four-cell case.
                var customerRow = (IsColumnLabelRow(buffRow) ? (Row)buffRow : null);

                if (customerRow != null)
                {
                    labelRow = customerRow;
                    continue;
                }
                
                switch (tableColumns)
                {
                    case 2:
                        // 2 results of one functional test
                        var rowTitle = buffRow.getChild(0).getValue();
                        // The new row keeps the source item id, which the sort by id and
                        // AddMissingRows depend on.
                        var row2 = new Row(buffRow.getItemId(), rowTitle);

                        string asFoundResult = BalanceText.NA;
                        string asLeftResult = BalanceText.NA;

                        // Results are matched by row title within this table's id, and the last
                        // matching row wins. A test with n/a in both columns is dropped.
                        foreach (var asFoundRow in GetAsFoundFunctionalTestsTableRows(table.getItemId()).Where(item => item.getChild(0).getValue() == rowTitle))
                        {
                            asFoundResult = asFoundRow.getChild(1).getValue();
                        }

                        foreach (var asLeftRow in GetAsLeftFunctionalTestsTableRows(table.getItemId()).Where(item => item.getChild(0).getValue() == rowTitle))
                        {
                            asLeftResult = asLeftRow.getChild(1).getValue();
                        }

                        if (asFoundResult == BalanceText.NA && asLeftResult == BalanceText.NA)
                        {
                            continue;
                        }

                        // Cell order matches the as found / as left column titles set in
                        // FinalizeReportTables.
                        ICustomerReportItem cell1 = new Text("", "", asFoundResult);
                        row2.addChild(ref cell1);

                        ICustomerReportItem cell2 = new Text("", "", asLeftResult);
                        row2.addChild(ref cell2);

                        rows.Add(row2);

                        break;
                    case 4:
                        // funcTestTable with 4 results
                        // functional test with 2 rows

                        var row1 = new Row(buffRow.getItemId(), buffRow.getTitle() + " " + BalanceText.AsFoundWithoutQuotes);

                        // Here rows are matched by row title, not by first cell. Every matching
                        // as-found row appends all of its cells, so two matches give one row with
                        // twice the cells.
                        foreach (var asFoundRow in GetAsFoundFunctionalTestsTableRows(table.getItemId()).Where(item => item.getTitle() == buffRow.getTitle()))
                        {
                            for (int i = 0; i < asFoundRow.getNoOfChildren(); i++)
                            {
                                ICustomerReportItem cell = new Text("", "", asFoundRow.getChild(i).getValue());
                                row1.addChild(ref cell);
                            }
                        }

                        var row3 = new Row(buffRow.getItemId(), buffRow.getTitle() + " " + BalanceText.AsLeftWithoutQuotes);

                        foreach (var asLeftRow in GetAsLeftFunctionalTestsTableRows(table.getItemId()).Where(item => item.getTitle() == buffRow.getTitle()))
                        {
                            for (int i = 0; i < asLeftRow.getNoOfChildren(); i++)
                            {
                                ICustomerReportItem cell = new Text("", "", asLeftRow.getChild(i).getValue());
                                row3.addChild(ref cell);
                            }
                        }
                        // The label row goes in only while rows is still empty, so it heads the
                        // output once, before the first test that has data.
                        if ((row1.hasChildren() || row3.hasChildren()) && rows.Count < 1)
                        {
                            rows.Add(labelRow);
                        }

                        if (row1.hasChildren())
                        {
                            rows.Add(row1);
                        }

                        if (row3.hasChildren())
                        {
                            rows.Add(row3);
                        }

                        break;
                }
            }

            return rows;
        }

        /// <summary>
        /// As found reads from the first marker back to the start; see GetFunctionalTestsTableRows.
        /// </summary>
        private List<ICustomerReportItem> GetAsFoundFunctionalTestsTableRows(string tableId)
        {
            return GetFunctionalTestsTableRows(tableId, true);
        }

        private List<ICustomerReportItem> GetAsLeftFunctionalTestsTableRows(string tableId)
        {
            return GetFunctionalTestsTableRows(tableId, false);
        }

        /// <summary>
        /// Collects rows from functional-test sections on one side of the first "WorkflowControl"
        /// marker. For as found, it scans from the marker down to index 0. For as left, it scans
        /// from the last child down to the marker. Both scans run backwards, and uniqueList keeps
        /// only the latest section per id. The key is a substring of the section id, and each value
        /// lists substrings of the table ids to take rows from; rows come only from tables with the
        /// given id ("&lt;table&gt; &lt;serial&gt;"), so each module gets its own results.
        /// </summary>
        private List<ICustomerReportItem> GetFunctionalTestsTableRows(string tableId, bool isAsFound = true)
        {
            var rows = new List<ICustomerReportItem>();

            var uniqueList = new List<string>();

            // Keys are matched as substrings of section ids, and values are substrings that a
            // table id must contain. BuretteRfid sections can supply both DDrive check tables and
            // burette check tables.
            var asFoundTestTables = new Dictionary<string, List<string>>
            {
                // text before (name of the section) ||| List of all Ids which can be in that section
                { "MovePiston", new List<string>{ "DDriveCheck" } },
                { "DDriveFunctionalTest", new List<string>{ "DDriveCheck" } },
                { "DDriveRfid", new List<string>{ "DDriveCheck" } },
                { "BuretteRfid", new List<string>{ "DDriveCheck", "DBuretteCheck" } },
                { "PistonForce", new List<string>{ "DDriveCheck" } },
                { "LockingMechanism", new List<string>{ "DDriveCheck" } },
                { "PistonStroke", new List<string>{ "DDrivePistonStroke" } },
                { "DPump", new List<string>{ "DPumpCheck" } },
                { "FillAndDrain", new List<string>{ "DPumpCheck" } },
                { "BuretteFunctionalTest", new List<string>{ "DBuretteCheck" } },
                { "GeneratorElectrodeFunctional", new List<string>{ "GeneratorElectrodeFunctionalTest" } },
            };

            if (ContentItem != null)
            {
                for (int index = 0; index < ContentItem.getNoOfChildren(); index++)
                {
                    if (ContentItem.getChild(index).getItemId() == "WorkflowControl")
                    {
                        // Example: with the marker at index 4 of 10 children, as found visits 4,
                        // 3, 2, 1, 0 and as left visits 9 down to 4. The marker itself matches no
                        // key.
                        var maximumToControlIndex = isAsFound ? index : ContentItem.getNoOfChildren() - 1;

                        for (int counter = isAsFound ? 0 : index, controlIndex = maximumToControlIndex; counter <= controlIndex; controlIndex--)
                        {
                            ICustomerReportItem currentSection = ContentItem.getChild(controlIndex);

                            string sectionId = currentSection.getItemId();

                            // Where is evaluated lazily. Once the first matching key adds
                            // sectionId, later keys see it in uniqueList and skip the section, so
                            // each section is read once, through its first matching key. A
                            // repeated id met further back is skipped too.
                            foreach (var key in asFoundTestTables.Keys.Where(key => sectionId.Contains(key) && !uniqueList.Contains(sectionId)))
                            {
                                uniqueList.Add(sectionId);

                                for (int contentItemTables = 0; contentItemTables < currentSection.getNoOfChildren(); contentItemTables++)
                                {
                                    var customerTable = currentSection.getChild(contentItemTables) as Table;
                                    if (customerTable != null)
                                    {
                                        // Equality with tableId decides. The Contains test further
                                        // limits which sections may supply that table.
                                        foreach (string search in asFoundTestTables[key].Where(value => customerTable.getItemId().Contains(value) && customerTable.getItemId() == tableId))
                                        {
                                            for (int contentItemTableRow = 0; contentItemTableRow < customerTable.getNoOfChildren(); contentItemTableRow++)
                                            {
                                                var customerRow = customerTable.getChild(contentItemTableRow) as Row;

                                                if (customerRow != null && !(IsColumnLabelRow(customerRow)))
                                                {
                                                    rows.Add(customerRow);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // Only the first marker is used. With repeat phases, the as-left scan
                        // therefore also covers them, and the latest run of a section supplies the
                        // as-left rows.
                        break;
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Picks one module's visual check, as-found and as-left results from the summary keys,
        /// matching by prefix and serial. NotAvailable results are skipped, so they leave the n/a
        /// defaults or earlier values in place.
        /// </summary>
        private void AddSummaryRowToSummaryTable(Table table, ModuleType moduleType, string moduleName, string serialNumber, string softwareVersion, PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult results)
        {
            string visualCheckResult = BalanceText.NA;
            string asFoundFunctionalTest = BalanceText.NA;
            string asLeftFunctionalTest = BalanceText.NA;

            string module = GetPrefix(moduleType);

            // Reverse yields the entries opposite to the dictionary's enumeration order. With
            // entries enumerated in the order they were added, the latest phase (added first by
            // the backward walk) is applied last and wins. For example, "DDrive RepeatAfterAdj 1
            // 12" overrides "DDrive AsLeft 12".
            foreach (var result in results.SummaryList.Reverse())
            {
                if (result.Value == ExecutorResult.NotAvailable || result.Value == ExecutorResult.NotAvailable)
                {
                    continue;
                }

                var itemValueEnum = new EnumToDisplayAttributeConverter();
                string itemValue = (string)itemValueEnum.Convert(result.Value, typeof(ExecutorResult), "Name", CultureInfo.InvariantCulture);

                // An empty serialNumber is contained in every key, so in that case the prefix
                // alone decides.
                if (result.Key.Contains(module + "VisualChecks") && result.Key.Contains(serialNumber))
                {
                    visualCheckResult = itemValue;
                }
                else if (result.Key.Contains(module + " AsFound") && result.Key.Contains(serialNumber))
                {
                    asFoundFunctionalTest = itemValue;
                }
                else if (result.Key.Contains(module + " " + AquariusConstants.AsLeftSummary) || result.Key.Contains(module + " AsLeft") || result.Key.Contains(module + " RepeatAfterAdj"))
                {
                    if (result.Key.Contains(serialNumber))
                    {
                        asLeftFunctionalTest = itemValue;
                    }
                }
            }

            AppendSummaryTableRow(table, moduleName, serialNumber, softwareVersion, visualCheckResult, asFoundFunctionalTest, asLeftFunctionalTest);
        }

        /// <summary>
        /// Uses a template table of n/a rows for tableId. An empty list is filled with all template
        /// rows, built like recorded rows. The exception is DBuretteCheck ids, which stay empty and
        /// are therefore skipped by FinalizeReportTables. A non-empty list gets only the template
        /// rows whose item id it lacks.
        /// </summary>
        protected override void AddMissingRows(string tableId, List<ICustomerReportItem> rowList)
        {
            var tableWithMissingRows = AquariusTableHelper.GetReportTableWithNaResult(tableId);

            // unable to find a report section which contains a table with the
            // same configuration. it must be one which has no extra missing rows if it is not found.
            if (tableWithMissingRows == null)
            {
                return;
            }

            // Filling all rows by n/a rows
            if (rowList.Count < 1)
            {
                if (!tableId.StartsWith("DBuretteCheck"))
                {
                    rowList.AddRange(HasAsFoundFunctionalTestsColumn(tableId) ? GetTableRows(tableWithMissingRows) : base.GetTableRows(tableWithMissingRows));
                }

                return;
            }

            int rowCount = tableWithMissingRows.getNoOfChildren();

            // Starts at 1, so the template's first child is never added.
            for (int childIndex = 1; childIndex < rowCount; childIndex++)
            {
                var customerReportItem = tableWithMissingRows.getChild(childIndex);

                string itemId = customerReportItem.getItemId();

                if (rowList.All(x => x.getItemId() != itemId))
                {
                    if (HasAsFoundFunctionalTestsColumn(tableId))
                    {
                        // In two-column tables, the missing test shows the template value as both
                        // as found and as left; the same cell object is added twice.
                        var tempRow = new Row(itemId, customerReportItem.getChild(0).getValue());
                        ICustomerReportItem cell = new Text("", "", customerReportItem.getChild(1).getValue());
                        tempRow.addChild(ref cell);
                        tempRow.addChild(ref cell);
                        rowList.Add(tempRow);
                    }
                    else
                    {
                        rowList.Add(customerReportItem);
                    }
                }
            }
        }

        /// <summary>
        /// Phases are numbered by how many markers precede a section: 0 is as found, 1 cleaning, 2
        /// as left, and 3 and up are repeats after adjustment. The first pass counts the markers.
        /// The second walks from the last child backwards and decrements at each marker, so each
        /// section gets its phase number without looking ahead.
        /// </summary>
        public PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult GetMaintenanceResults()
        {
            var eMaintenanceResult = new PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult
            {
                List = new Dictionary<object, ExecutorResult>(),
                SummaryList = new Dictionary<string, ExecutorResult>()
            };

            int actWorkflow = 0;

            if (ContentItem != null)
            {
                var uniqueList = new List<string>();

                for (int item = 0; item < ContentItem.getNoOfChildren(); item++)
                {
                    if (ContentItem.getChild(item).getItemId() == "WorkflowControl")
                    {
                        actWorkflow += 1;
                    }
                }

                // DefineNextStepCount receives the total number of markers.
                eMaintenanceResult.DefineNextStepCount = actWorkflow;

                for (int sectionIndex = ContentItem.getNoOfChildren() - 1; sectionIndex >= 0; sectionIndex--)
                {
                    var currentSection = ContentItem.getChild(sectionIndex);

                    if (currentSection.getItemId() == "WorkflowControl")
                    {
                        actWorkflow--;
                        // A fresh uniqueList per phase lets a section id be recorded once in every
                        // phase. Repeats inside one phase, met latest first, are ignored.
                        uniqueList = new List<string>();
                        continue;
                    }
                    
                    switch (actWorkflow)
                    {
                        case 0: // As found
                            GetFunctionalTestResult(ref eMaintenanceResult, currentSection, ref uniqueList, "AsFound");
                            GetChecklistResult(ref eMaintenanceResult, currentSection, ref uniqueList, "VisualChecks");
                            break;
                        case 1: // Cleaning
                            GetChecklistResult(ref eMaintenanceResult, currentSection, ref uniqueList, "Cleaning");
                            break;
                        case 2: // As left
                            GetFunctionalTestResult(ref eMaintenanceResult, currentSection, ref uniqueList, "AsLeft");
                            // True only for the first section of the as-left phase, which the
                            // backward walk visits last. The main device result is thus written
                            // once, after every later section, including this one, has been folded
                            // into _evaResult. The index is at least 2 here, because two markers
                            // precede this section.
                            if (ContentItem.getChild(sectionIndex-1).getItemId() == "WorkflowControl")
                            {
                                eMaintenanceResult.List.Add("MainDevice AsLeft", _evaResult);
                             
                                string title = AquariusConstants.MainDeviceAsLeftSummary;
                                AddResult(eMaintenanceResult, title, _evaResult);
                                AddSummaryResult(eMaintenanceResult, title + " " + GetSectionIdSerialNumber(currentSection.getItemId()), _evaResult);
                            }
                            break;
                        default: // > 2 (adjustments in between)
                            if (actWorkflow > 2)
                            {
                                // Example: the first phase after as left has actWorkflow 3, which
                                // gives suffix " 1" and keys such as "DDrive RepeatAfterAdj 1".
                                string workflowSuffix = string.Format(" {0}", actWorkflow - 2);


                                GetAdjustmentResult(ref eMaintenanceResult, currentSection, ref uniqueList, "RepeatAdj", workflowSuffix);
                                GetFunctionalTestResult(ref eMaintenanceResult, currentSection, ref uniqueList, "RepeatAfterAdj", workflowSuffix);
                            }
                            break;
                    }
                }
            }
            return eMaintenanceResult;
        }

        /// <summary>
        /// Records a checklist section's overall result once per phase, only when its id contains
        /// the suffix, and adds one summary entry per checked item. List.Add would throw on a
        /// repeated id; uniqueList prevents that within a phase.
        /// </summary>
        private void GetChecklistResult(ref PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, ICustomerReportItem section, ref List<string> uniqueList, string suffix)
        {
            string sectionId = section.getItemId();
            if (uniqueList.Contains(sectionId) || !sectionId.Contains(suffix))
            {
                return;
            }

            maintenanceResult.List.Add(sectionId, GetExecutorResult(section.getValue()));
            AddChecklistSectionToSummaryResult(maintenanceResult, section);
            uniqueList.Add(sectionId);
        }

        /// <summary>
        /// Sorts a functional-test section by substrings of its id into result keys "&lt;module&gt;
        /// &lt;suffix&gt;&lt;appendText&gt;" and summary keys that add the serial, for example
        /// "DSens AsFound 5". The main device interface tests only fold into _evaResult and fall
        /// through to the later tests; the other branches end the method. Order matters, because
        /// ids are tested with Contains.
        /// </summary>
        private void GetFunctionalTestResult(ref PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, ICustomerReportItem section, ref List<string> uniqueList, string suffix, string appendText = "")
        {
            string id = section.getItemId();

            if (!uniqueList.Contains(id + appendText))
            {
                if (id.Contains("Usb") || id.Contains("ActorBus") || id.Contains("SensorInput") || id.Contains("EthernetInterface") || id.Contains("InternalStirrer") || id.Contains("SensorCable") || id.Contains("SensorCableAdditional"))
                {
                    var res = GetExecutorResult(section.getValue());

                    if (res == ExecutorResult.Failed || _evaResult == ExecutorResult.Failed)
                    {
                        _evaResult = ExecutorResult.Failed;
                    }
                    else if (res == ExecutorResult.Passed)
                    {
                        _evaResult = ExecutorResult.Passed;
                    }

                    uniqueList.Add(id);
                }
                if (id.Contains("Terminal"))
                {
                    AddResult(maintenanceResult, "Terminal " + suffix + appendText, GetExecutorResult(section.getValue()));
                    
                    AddSummaryResult(maintenanceResult, "Terminal " + suffix + appendText + " " + GetSectionIdSerialNumber(id), GetExecutorResult(section.getValue()));
                   
                    uniqueList.Add(id);
                    return;
                }
                if (id.Contains("DDriveFunctionalTest"))
                {
                    maintenanceResult.List.Add("DDrive " + suffix + appendText, GetExecutorResult(section.getValue()));

                    AddSummaryResult(maintenanceResult, "DDrive " + suffix + appendText + " " + GetSectionIdSerialNumber(id), GetExecutorResult(section.getValue()));
                    
                    uniqueList.Add(id + appendText); // as found / as left are two seperate sections
                    return;
                }
                if (id.Contains("SensorCommunication") || id.Contains("SensorFunctional"))
                {
                    var res = GetExecutorResult(section.getValue());
                    var summaryKey = "DSens " + suffix + appendText;
                    AddResult(maintenanceResult, summaryKey, res);
                    AddSummaryResult(maintenanceResult, summaryKey + " " + GetSectionIdSerialNumber(id), res);
                    uniqueList.Add(id);
                    return;
                }
                if (id.Contains("BuretteFunctionalTest"))
                {
                    AddResult(maintenanceResult, "Burette " + suffix, GetExecutorResult(section.getValue()));
                    
                    AddSummaryResult(maintenanceResult, "Burette " + suffix + " " + GetSectionIdSerialNumber(id), GetExecutorResult(section.getValue()));
                    
                    uniqueList.Add(id);
                    return;
                }
                // The trailing space keeps ids such as "DPumpCheck" out of this branch.
                // FillAndDrain sections, handled below, merge into the same DPump key.
                if (id.Contains("DPump "))
                {
                    AddResult(maintenanceResult, "DPump " + suffix, GetExecutorResult(section.getValue()));
                    
                    AddSummaryResult(maintenanceResult, "DPump " + suffix + " " + GetSectionIdSerialNumber(id), GetExecutorResult(section.getValue()));
                    
                    uniqueList.Add(id);
                    return;
                }
                if (id.Contains(string.Format("{0}", AquariusTest.FillAndDrain)))
                {
                    AddResult(maintenanceResult, "DPump " + suffix + appendText, GetExecutorResult(section.getValue()));
                    
                    AddSummaryResult(maintenanceResult, "DPump " + suffix + appendText + " " + GetSectionIdSerialNumber(id), GetExecutorResult(section.getValue()));
                    
                    uniqueList.Add(id);
                    return;
                }
                // Registers the generator electrode as-left key as NotAvailable first. Through
                // AddResult this mainly creates the key, because an existing Passed or Failed is
                // kept.
                if (id.Contains(string.Format("{0}", AquariusTest.GeneratorElectrodeInterface)) || id.Contains(string.Format("{0}", AquariusTest.GeneratorElectrodeFunctional)))
                {
                    AddResult(maintenanceResult, AquariusConstants.GeneratorElectrodeAsLeftSummary, ExecutorResult.NotAvailable);

                    var result = GetExecutorResult(section.getValue());

                    string summaryKey = string.Empty;
                    if (id.Contains(string.Format("{0}", AquariusTest.GeneratorElectrodeInterface)))
                    {
                        summaryKey = AquariusConstants.MainDeviceAsLeftSummary;
                    }
                    else if (id.Contains(string.Format("{0}", AquariusTest.GeneratorElectrodeFunctional)))
                    {
                        summaryKey = AquariusConstants.GeneratorElectrodeAsLeftSummary;
                    }

                    // The interface test feeds the main device as-left key and the functional test
                    // feeds the generator electrode key, each only when CanSaveSummaryResult
                    // allows it.
                    if (CanSaveSummaryResult(maintenanceResult, summaryKey, suffix, appendText))
                    {
                        AddResult(maintenanceResult, summaryKey, result);
                    }

                    summaryKey = "GeneratorElectrode " + suffix + appendText;
                    AddResult(maintenanceResult, summaryKey, result);
                    AddSummaryResult(maintenanceResult, summaryKey + " " + GetSectionIdSerialNumber(id), result);
                    
                    uniqueList.Add(id + appendText);
                }
            }
        }

        /// <summary>
        /// Adds one summary entry per child of a checklist section, keyed "&lt;section id&gt;
        /// &lt;child id&gt;", and skips the remarks. GetChecklistTable matches these child ids
        /// against module serials, so keys look like "DDriveVisualChecks 12", which
        /// AddSummaryRowToSummaryTable finds by prefix and serial.
        /// </summary>
        private void AddChecklistSectionToSummaryResult(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, ICustomerReportItem section)
        {
            string startId = section.getItemId();

            int numberOfChildren = section.getNoOfChildren();
            for (int index = 0; index < numberOfChildren; index++)
            {
                ICustomerReportItem currentCheck = section.getChild(index);
                string subId = currentCheck.getItemId();
                if (subId == "Remarks")
                {
                    continue;
                }
                AddSummaryResult(maintenanceResult, startId + " " + subId, GetExecutorResult(currentCheck.getValue()));
            }
        }

        /// <summary>
        /// Returns the second space-separated word of the id. For example, "BuretteFunctionalTest
        /// 7" gives "7", and an id without a space gives "".
        /// </summary>
        private string GetSectionIdSerialNumber(string sectionId)
        {
            string serialNumber = string.Empty;
            var subStrings = sectionId.Split(' ');

            if (subStrings.Length > 1)
            {
                serialNumber = subStrings[1];
            }

            return serialNumber;
        }

        /// <summary>
        /// Allows writing when List is empty or the key is absent or NotAvailable. Otherwise it
        /// decides from the first key in List that does not contain "Summary". A repeat key allows
        /// saving only for the same repeat number, and an as-left key only while the as-left phase
        /// is processed.
        /// </summary>
        private bool CanSaveSummaryResult(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, string key, string suffix, string appendText)
        {
            if (maintenanceResult.List.Count == 0 || !maintenanceResult.List.ContainsKey(key) || maintenanceResult.List[key] == ExecutorResult.NotAvailable)
            {
                return true;
            }
            // Keys are objects and are converted to text for the test. FirstOrDefault gives null
            // when every key contains "Summary".
            string keyContainsWord = (string)maintenanceResult.List.Keys.FirstOrDefault(x => !x.ToString().Contains("Summary"));

            if (keyContainsWord == null)
            {
                return true;
            }
            else if (keyContainsWord.Contains("RepeatAfterAdj"))
            {
                var split = keyContainsWord.Split(' ');
                if (split.Length == 3)
                {
                    // Example: key "DDrive RepeatAfterAdj 2" splits into three words. appendText "
                    // 2" parses to 2, because int.TryParse accepts surrounding white space, so the
                    // numbers match and the result is true.
                    if (int.TryParse(split[2], out int defineWorkflow) && int.TryParse(appendText, out int suffixWorkflow))
                    {
                        if (defineWorkflow == suffixWorkflow)
                        {
                            return true;
                        }
                    }
                }
                else if(split.Length == 2 && suffix == "RepeatAfterAdj")
                {
                    return true;
                }
            }
            else if (keyContainsWord.Contains("AsLeft") && suffix == "AsLeft")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Merges a result into List. Failed on either side wins; otherwise an existing Passed is
        /// kept; in other cases the new value replaces the old. Examples: Passed then NotAvailable
        /// stays Passed, Passed then Failed becomes Failed, and NotAvailable then Passed becomes
        /// Passed.
        /// </summary>
        private void AddResult(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, string key, ExecutorResult result)
        {
            ExecutorResult oldResult;

            if (maintenanceResult.List.TryGetValue(key, out oldResult))
            {
                if (result == ExecutorResult.Failed || oldResult == ExecutorResult.Failed)
                {
                    result = ExecutorResult.Failed;
                }
                else if (oldResult == ExecutorResult.Passed)
                {
                    result = oldResult;
                }
            }
            maintenanceResult.List[key] = result;
        }

        /// <summary>
        /// Same merge rule as AddResult, applied to SummaryList.
        /// </summary>
        private void AddSummaryResult(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, string key, ExecutorResult result)
        {
            ExecutorResult oldResult;

            if (maintenanceResult.SummaryList.TryGetValue(key, out oldResult))
            {
                if (result == ExecutorResult.Failed || oldResult == ExecutorResult.Failed)
                {
                    result = ExecutorResult.Failed;
                }
                else if (oldResult == ExecutorResult.Passed)
                {
                    result = oldResult;
                }
            }
            maintenanceResult.SummaryList[key] = result;
        }

        /// <summary>
        /// Records adjustment results by module, keyed as "&lt;name&gt;
        /// &lt;suffix&gt;&lt;appendText&gt;". A section id is taken once per phase; several modules
        /// adjusted in one phase merge into the key as AddResult does.
        /// </summary>
        private void GetAdjustmentResult(ref PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport.MaintenanceResult maintenanceResult, ICustomerReportItem section, ref List<string> uniqueList, string suffix, string appendText = "")
        {
            var id = section.getItemId();

            if (uniqueList.Contains(id + appendText))
            {
                return;
            }

            // The tests run in order and the first match wins. Spindle compensation and piston
            // force are found by their text resources, not by fixed ids.
            if (id.Contains("PolarizedSensor"))
            {
                AddResult(maintenanceResult, "DSens " + suffix + appendText, GetExecutorResult(section.getValue()));
                uniqueList.Add(id + appendText);
                return;
            }
            if (id.Contains("PistonHomePosition"))
            {
                AddResult(maintenanceResult, "DDrive " + suffix + appendText, GetExecutorResult(section.getValue()));
                uniqueList.Add(id + appendText);
                return;
            }
            if (id.Contains(AquariusText.SpindleCompensation))
            {
                AddResult(maintenanceResult, "SpindleComp " + suffix + appendText, GetExecutorResult(section.getValue()));
                uniqueList.Add(id + appendText);
                return;
            }
            if (id.Contains(AquariusText.PistonForce))
            {
                AddResult(maintenanceResult, "PistonForce " + suffix + appendText, GetExecutorResult(section.getValue()));
                uniqueList.Add(id + appendText);
                return;
            }
            if (id.Contains(string.Format("{0}", AquariusTest.GeneratorInterfaceAdjustment)))
            {
                AddResult(maintenanceResult, "GeneratorElectrode " + suffix + appendText, GetExecutorResult(section.getValue()));
                uniqueList.Add(id + appendText);
            }
        }

        protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
        {
            return new AquariusMaintenanceReportXmlGenerator(filename, inReport);
        }

        /// <summary>
        /// Module entries for this report are created as FunctionalTestModule objects.
        /// </summary>
        protected override IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
        {
            return new FunctionalTestModule(moduleType, modelName, serialNumber, softwareVersion);
        }

        /// <summary>
        /// Builds a two-column checklist table from the latest section whose id equals sectionId.
        /// Only the first child whose id equals the module serial is read. Each of its rows with at
        /// least two cells gives a (check, result) row. An absent section yields a table with no
        /// data rows, which HasAnyRow rejects.
        /// </summary>
        private Table GetChecklistTable(string sectionId, string moduleSerialNumber, string tableTitle, string columnHeader1, string columnHeader2)
        {
            var table = (Table)TableBuilder.createTable("", tableTitle, columnHeader1, columnHeader2);

            var tempUniqueList = new List<string>();

            var foundSection = GetSectionUsingItemId(sectionId);

            // all checked serial numbers in the same section = checklist
            int numberChildren = foundSection.getNoOfChildren();
            for (int Section = 0; Section < numberChildren; Section++)
            {
                var currentSection = foundSection.getChild(Section);

                string currentId = currentSection.getItemId();

                if (currentId == moduleSerialNumber && !tempUniqueList.Contains(currentId))
                {
                    tempUniqueList.Add(currentId);
                    for (int check = 0; check < currentSection.getNoOfChildren(); check++)
                    {
                        var currentCheck = currentSection.getChild(check);

                        if (IsColumnLabelRow(currentCheck) || currentCheck.getNoOfChildren() <= 1)
                        {
                            continue;
                        }
                        
                        TableBuilder.addDataRowToTable(table, "", "", currentCheck.getChild(0).getValue(), currentCheck.getChild(1).getValue());
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Collects two-column rows from every top-level section whose id contains sectionId,
        /// latest first and each distinct id once. Only the first child of each section is read as
        /// the table.
        /// </summary>
        private Table GetTable(string sectionId, string tableTitle, string columnHeader1, string columnHeader2)
        {
            var table = (Table)TableBuilder.createTable("", tableTitle, columnHeader1, columnHeader2);

            var tempUniqueList = new List<string>();

            if (ContentItem != null)
            {
                // all checked serial numbers in the same section = checklist
                for (int index = ContentItem.getNoOfChildren() - 1; index >= 0; index--)
                {
                    if (ContentItem.getChild(index).getItemId().Contains(sectionId))
                    {
                        var subSection = ContentItem.getChild(index);
                        if (subSection.getNoOfChildren() > 0)
                        {
                            var currentTable = subSection.getChild(0);

                            if (!tempUniqueList.Contains(subSection.getItemId()))
                            {
                                tempUniqueList.Add(subSection.getItemId());

                                for (int row = 0; row < currentTable.getNoOfChildren(); row++)
                                {
                                    var currentRow = currentTable.getChild(row);

                                    if (IsColumnLabelRow(currentRow) || currentRow.getNoOfChildren() <= 1)
                                    {
                                        continue;
                                    }

                                    TableBuilder.addDataRowToTable(table, "", "", currentRow.getChild(0).getValue(), currentRow.getChild(1).getValue());
                                }
                            }
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Builds the adjustments table for one module. For each listed adjustment, it takes the
        /// latest top-level section whose id contains the key and adds a row with the adjustment
        /// name and that section's value; an adjustment that never ran adds no row. The V2 keys
        /// carry the serial, as in "PistonForceV2Adjustment 12", so only that module's run matches,
        /// while the other keys match any module's section.
        /// </summary>
        private Table GetAdjustmentTable(ModuleType moduleType, string serialNumber)
        {
            var adjustmentList = new List<Tuple<string, string>>();

            // key is value of item, value is adjustment name

            if (moduleType == ModuleType.DDrive)
            {
                adjustmentList.Add(new Tuple<string, string>("Piston force", AquariusText.PistonForceAdjustment));
                adjustmentList.Add(new Tuple<string, string>("PistonHomePositionAdjustment", AquariusText.HomePositionAdjustment));
                adjustmentList.Add(new Tuple<string, string>("Spindle compensation", AquariusText.SpindleAdjustment));
                adjustmentList.Add(new Tuple<string, string>(string.Format("{0} {1}", AquariusTest.SpindleCompensationV2Adjustment, serialNumber), AquariusText.SpindleAdjustment));
                adjustmentList.Add(new Tuple<string, string>(string.Format("{0} {1}", AquariusTest.PistonForceV2Adjustment, serialNumber), AquariusText.PistonForceAdjustment));
            }
            else if (moduleType == ModuleType.DSens)
            {
                adjustmentList.Add(new Tuple<string, string>("PolarizedSensorAdjustment", AquariusText.GainAndOffsetAdjustments));
            }
            else if (moduleType == ModuleType.GeneratorElectrode)
            {
                adjustmentList.Add(new Tuple<string, string>(string.Format("{0}", AquariusTest.GeneratorInterfaceAdjustment), AquariusText.GeneratorInterfaceAdjustment));
            }

            var table = (Table)TableBuilder.createTable("", BalanceText.Adjustments, AquariusText.Adjustment, BalanceText.Result);

            if (ContentItem != null)
            {
                foreach (var test in adjustmentList)
                {
                    for (int index = ContentItem.getNoOfChildren() - 1; index >= 0; index--)
                    {
                        var current = ContentItem.getChild(index);

                        if (current.getItemId().Contains(test.Item1))
                        {
                            TableBuilder.addDataRowToTable(table, "", "", test.Item2, current.getValue());
                            break;
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Lists spare-part names for the visual-check rows whose result equals
        /// selectedChecklistOption. The main device serial is read first, from the DefineModules
        /// section. VisualChecks sections are then read latest first, each id once. Each matching
        /// row of each child gets a part name, using the child id as the serial, or the main device
        /// serial for MainDevice sections. Descriptions with no part give "" entries.
        /// </summary>
        public IEnumerable<string> GetInspectedParts(string selectedChecklistOption)
        {
            var serialNumbers = new List<string>();

            var listOfUniqueCreatedTables = new List<string>();

            string serialNumberEva = "";
           
            if (ContentItem != null)
            {
                for (int i = 0; i < ContentItem.getNoOfChildren(); i++)
                {
                    if (ContentItem.getChild(i).getItemId().Contains("DefineModules"))
                    {
                        for (int j = 0; j < ContentItem.getChild(i).getNoOfChildren(); j++)
                        {
                            if (ContentItem.getChild(i).getChild(j).getItemId().Contains("Eva"))
                            {
                                // The serial is the title of the first item inside the first child
                                // of the Eva entry. If several Eva entries exist, the last one
                                // found wins.
                                serialNumberEva = ContentItem.getChild(i).getChild(j).getChild(0).getChild(0).getTitle();
                            }
                        }
                    }
                }

                for (int index = ContentItem.getNoOfChildren() - 1; index >= 0; index--)
                {
                    if (ContentItem.getChild(index).getItemId().Contains("VisualChecks"))
                    {
                        var currentSection = ContentItem.getChild(index);

                        var currentId = currentSection.getItemId();

                        if (!listOfUniqueCreatedTables.Contains(currentId))
                        {
                            // test to see if it is created already [with serial number]
                            listOfUniqueCreatedTables.Add(currentId);

                            for (int moduleCounter = 0; moduleCounter < currentSection.getNoOfChildren(); moduleCounter++)
                            {
                                var module = currentSection.getChild(moduleCounter);

                                for (int rowCounter = 0; rowCounter < module.getNoOfChildren(); rowCounter++)
                                {
                                    var currentRow = module.getChild(rowCounter);

                                    if ( currentRow.getNoOfChildren() > 1 && currentRow.getChild(1).getValue() == selectedChecklistOption)
                                    {
                                        serialNumbers.Add(GetPartName(currentRow.getChild(0).getValue(), currentId, currentId.Contains("MainDevice") ? serialNumberEva : module.getItemId()));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Sections were read latest first. Reversing puts earlier sections first, though the
            // rows within each section then also come out in reverse order.
            serialNumbers.Reverse();

            return serialNumbers;
        }

        /// <summary>
        /// Turns a check description into a spare-part text with the serial inserted. Descriptions
        /// used by several module types pick the format by the module name contained in
        /// distinction, which is the section id. A shared description whose module is not listed
        /// falls through to the PartsConversion lookup, and no match at all returns "".
        /// </summary>
        private string GetPartName(string description, string distinction, string serialNumber)
        {
            // HousingHasNoDamange - similar, but depends on module type
            if (description == AquariusText.HousingHasNoDamage)
            {
                if (distinction.Contains("MainDevice"))
                {
                    return string.Format(AquariusText.SparePartEvaHousing, serialNumber);
                }
                else if (distinction.Contains("DDrive"))
                {
                    return string.Format(AquariusText.SparePartdDriveHousing, serialNumber);
                }
                else if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpHousing, serialNumber);
                }
            }

            // FeetHaveNoDamage - similar, but depends on module type
            if (description == AquariusText.FeetHaveNoDamage)
            {
                if (distinction.Contains("MainDevice"))
                {
                    return string.Format(AquariusText.SparePartEvaFeet, serialNumber);
                }
                else if (distinction.Contains("DDrive"))
                {
                    return string.Format(AquariusText.SparePartDdriveFeet, serialNumber);
                }
                else if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpFeet, serialNumber);
                }
            }

            // DryingTubeHasNoDamage - similar, but depends on module type
            if (description == AquariusText.DryingTubeHasNoDamage)
            {
                if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpDryingTubes, serialNumber);
                }
                else if (distinction.Contains("Burette"))
                {
                    return string.Format(AquariusText.SparePartBuretteDryingTube, serialNumber);
                }
            }

            // ScrewsAreInPlaceAndTight - similar, but depends on module type
            if (description == AquariusText.ScrewsAreInPlaceAndTight)
            {
                if (distinction.Contains("MainDevice"))
                {
                    return string.Format(AquariusText.SparePartEvaScrews, serialNumber);
                }
                else if (distinction.Contains("DDrive"))
                {
                    return string.Format(AquariusText.SparePartDdriveScrews, serialNumber);
                }
                else if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpScrews, serialNumber);
                }
            }

            // CableAndConnectorsAreNotDamaged - similar, but depends on module type
            if (description == AquariusText.CableAndConnectorsAreNotDamaged)
            {
                if (distinction.Contains("DDrive"))
                {
                    return string.Format(AquariusText.SparePartCable, serialNumber);
                }
                else if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpCable, serialNumber);
                }
                else if (distinction.Contains("GeneratorElectrode"))
                {
                    return string.Format(AquariusText.SparePartGeneratorElectrodeCable, serialNumber);
                }
            }

            // NoLiquidIngressVisible - similar, but depends on module type
            if (description == AquariusText.NoLiquidIngressVisible)
            {
                if (distinction.Contains("DDrive"))
                {
                    return string.Format(AquariusText.SparePartDdriveLeakage, serialNumber);
                }
                else if (distinction.Contains("DPump"))
                {
                    return string.Format(AquariusText.SparePartDpumpLeakage, serialNumber);
                }
            }

            // SocketIsUndamaged - exception
            if (description == AquariusText.SocketIsUndamaged)
            {
                if (distinction.Contains("GeneratorElectrode"))
                {
                    return string.Format(AquariusText.SparePartGeneratorElectrodeSocket, serialNumber);
                }
            }

            // all other descriptions
            foreach (var part in PartsConversion.Where(part => part.Key == description))
            {
                return string.Format(part.Value, serialNumber);
            }

            // not found 
            return string.Empty;
        }

        /// <summary>
        /// Column titles of the summary table. AppendSummaryTableRow passes its values
        /// positionally, so an override of one needs a matching override of the other.
        /// </summary>
        protected virtual List<string> GetSummaryFunctionalTestColumns()
        {
            return new List<string> { AquariusText.SerialNumber, AquariusText.SwVersion, AquariusText.VisualCheck, BalanceText.AsFoundWithoutQuotes, BalanceText.AsLeftWithoutQuotes };
        }

        protected virtual void AppendSummaryTableRow(Table table, string moduleName, string serialNumber, string softwareVersion, string visualCheckResult, string asFoundResult, string asLeftResult)
        {
            TableBuilder.addDataRowToTable(table, "", moduleName, serialNumber, softwareVersion, visualCheckResult, asFoundResult, asLeftResult);
        }

        protected virtual string SummaryTableTitle
        {
            get
            {
                return AquariusText.StatusInformationTableTitle;
            }
        }
        #endregion
    }
}
