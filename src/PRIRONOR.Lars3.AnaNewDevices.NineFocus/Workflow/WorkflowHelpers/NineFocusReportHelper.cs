/*
 * Builds the chapters and tables of a customer report for the instrument and its input modules
 * from recorded workflow data (bin sections) and the XML method results stored in them. Public
 * entry points find an activity result by its ID or a part of it, write table labels and column
 * mappings into that bin section, convert it into a named table, and append the table to a section
 * or to the report's main content; private helpers format the single cells. Sensor result tables
 * follow a chain of XML record types, from test record to test parameters to test points, and turn
 * each point into a row with a label, expected value, measured value, tolerance and result.
 * Certificate chapters first collect each certification tool once, keyed by the value of its
 * MethodResultToolDataSha_ item, and then render an info table and, for two tool types, a values
 * table. No state is kept between calls, but several methods change the passed bin sections in
 * place before converting them.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using Text = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers
{
    // ReSharper disable InconsistentNaming
    public class NineFocusReportHelper
    {
        #region Prozedurbericht

        /// <summary>add the Procedure Paragraph to the first page using the Instrument object</summary>
        public static void AddProcedureSectionToFirstPage(TypeOfReport reportType, ref ICustomerReportItem binParent, ref ICustomerReport finalReport, string procedureText, ICore core)
        {
            // Both ref items must be set; a null in either throws ArgumentException before any
            // lookup is made.
            if (binParent == null || finalReport == null)
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }

            //get the service dates from the ServiceDate activity result
            string lastServiceDateString = null;
            // Null means "not found yet" and is what triggers the fallback below; an empty string
            // returned by a lookup would count as found and skip it.
            string nextServiceDateString = null;

            //first we try to get the service date from the ServiceDateActivity
            //if there is a service date activity
            BinSection serviceDateActivityBinSection = BinReportReader.GetLastBinSelectionWithID("IReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.ServiceDate.ServiceDateActivity::Service date", binParent);
            // The service date activity is the preferred source and supplies both dates as stored
            // text, with no reformatting.
            if (serviceDateActivityBinSection != null)
            {
                lastServiceDateString = serviceDateActivityBinSection.GetValueAsString("LastServiceDate");
                nextServiceDateString = serviceDateActivityBinSection.GetValueAsString("NextServiceDate");
            }
            else
            {
                //if there is no service date activity we get the next service date from the create report section
                BinSection homeActicitySection = BinReportReader.GetLastBinSelectionWithID("IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity::Create report", binParent);
                // Without a service date activity only the next date can come from the create
                // report activity, so the last date is left to the StatusAndStatistics fallback.
                if (homeActicitySection != null)
                {
                    nextServiceDateString = homeActicitySection.GetValueAsString("NextServiceDate");
                }
            }

            //if one of the service dates is not set
            if (lastServiceDateString == null || nextServiceDateString == null)
            {
                //we try to get it from the HomeActicity
                HomeActivity.StatusAndStatistics sectionStatusAndStatistics = null;
                // The fallback takes the first additional-info dictionary that holds a
                // StatusAndStatistics object under the key "StatusAndStatistics"; later
                // dictionaries are not checked once one is found. core and its Context must not be
                // null here.
                ObservableCollection<Dictionary<string, object>> additionalInfoDictionaries = core.Context.AdditionalInfoDictionaries.GetAdditionalInfoDictionaries();
                if (additionalInfoDictionaries != null && additionalInfoDictionaries.Count > 0)
                {
                    foreach (Dictionary<string, object> additionalInfoDictionary in additionalInfoDictionaries)
                    {
                        additionalInfoDictionary.TryGetValue("StatusAndStatistics", out object statusAndPerfObj);
                        if (statusAndPerfObj is HomeActivity.StatusAndStatistics)
                        {
                            sectionStatusAndStatistics = (HomeActivity.StatusAndStatistics)statusAndPerfObj;
                            break;
                        }
                    }
                }

                // Only dates still missing are filled, so a value from a bin section is never
                // overwritten. DateTime.Parse reads the property text in the current culture and
                // throws FormatException on text it can't parse; the result is written in the
                // yyyy-MM-dd pattern. With no StatusAndStatistics object the dates stay null and
                // are passed on as null.
                if (lastServiceDateString == null && sectionStatusAndStatistics != null)
                {
                    DateTime serviceDateTime = DateTime.Parse(sectionStatusAndStatistics.LastServiceDateProperty.CurrentValue);
                    lastServiceDateString = serviceDateTime.ToString("yyyy-MM-dd");
                }

                if (nextServiceDateString == null && sectionStatusAndStatistics != null)
                {
                    nextServiceDateString = DateTime.Parse(sectionStatusAndStatistics.NextServiceDateProperty.CurrentValue).ToString("yyyy-MM-dd");
                }

            }

            //replace the quotation mark ('"') with the XML entity ('&quot;')

            string currentProcedureText = procedureText.Replace(('"').ToString(), "&quot;");
            // The report helper gets the escaped procedure text and both date strings, either of
            // which may still be null. procedureText itself must not be null, because Replace is
            // called on it.
            FinalReportHelper.addProcedureSectionToFirstPage(reportType, ref finalReport, currentProcedureText, lastServiceDateString, nextServiceDateString);
        }
        #endregion

        #region Interface test

        #region Instrument information

        /// <summary>
        /// adds the “Instrument Information” chapter to the report.
        /// It lists the instrument and all module softwares:
        /// - Base = Output of “ModuleSelectionActivity"
        /// - Module = selected modules of the “ModuleSelectionActivity" output.
        /// </summary>
        internal static bool AddInstrumentInformationSectionToMainContent(TypeOfReport reportType, ref ICustomerReportItem mainContentItem,
            ref ICustomerReport finalReport)
        {
            // Same guard as the procedure section: both ref items must be set or ArgumentException
            // is thrown.
            if (mainContentItem == null || finalReport == null)
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }

            // The ModuleSelectionActivity result is found by a part of its ID; without it nothing
            // is added and false is returned, the only case in which this chapter is skipped.
            BinSection moduleSelectionActivityBinSection = BinReportReader.GetLastBinSelectionWithIDContains("ModuleSelectionActivity", mainContentItem);
            if (moduleSelectionActivityBinSection == null)
            {
                return false;
            }
            // The chapter always holds the base table and holds the module table only when at
            // least one selected module produced a row.
            ICustomerReportItem instrumentInformationSection = new Section("", "", NineFocusText.InstrumentInformation, "");
            ICustomerReportItem instrumentSoftwareTable = GetInstrumentSoftwareTable(moduleSelectionActivityBinSection);
            ICustomerReportItem moduleSoftwareTable = GetModulSoftwareTable(moduleSelectionActivityBinSection);

            instrumentInformationSection.addChild(ref instrumentSoftwareTable);
            if (moduleSoftwareTable != null)
                instrumentInformationSection.addChild(ref moduleSoftwareTable);

            // The whole chapter is appended to the main content in one step, after both tables are
            // attached.
            finalReport.addItemToMainContent(instrumentInformationSection);
            return true;
        }
        /// <summary>
        /// Scans ModuleChannel_1, ModuleChannel_2 and so on until a negative channel value; the
        /// first channel with value 0 that has a module name becomes the single base row. Example:
        /// ModuleChannel_1 = 2 and ModuleChannel_2 = 0 give a row read from ModuleName_2,
        /// ModuleSerialNumber_2 and SoftwareVersion_2.
        /// </summary>
        private static ICustomerReportItem GetInstrumentSoftwareTable(BinSection moduleSelectionActivityBinSection)
        {
            ICustomerReportItem instrumentSoftwareTable = NamedTableCreator.ThreeColumnTable( NineFocusText.InstrumentSoftware, "", NineFocusText.Base, Text.SerialNumber,Text.SoftwareVersion);

            // Counting starts at 1 because the number is the suffix of the bin keys.
            int channelNo = 1;
            bool baseRowsAdded = false;
            while (true)
            {
                int moduleChannel = moduleSelectionActivityBinSection.GetValueAsInt(
                    "ModuleChannel_" + channelNo,
                    "");
                // A zero channel without a ModuleName entry is passed over and the scan goes on
                // with the next number.
                if (moduleChannel == 0)
                {
                    ICustomerReportItem baseRow = GetModulSoftwareTableRow(moduleSelectionActivityBinSection, "_" + channelNo);
                    if (baseRow != null)
                    {
                        instrumentSoftwareTable.addChild(ref baseRow);
                        baseRowsAdded = true;
                        break;
                    }
                }
                // The loop has no other exit: it stops on a negative channel value or after a base
                // row is found, so when no base row exists the data must contain a negative entry
                // after the last channel.
                if (moduleChannel < 0)
                {
                    break;
                }
                channelNo++;
            }
            // Without a base row the table still gets one row of empty cells, so the instrument
            // table is never shown without rows.
            if (!baseRowsAdded)
            {
                ICustomerReportItem emtyRow = NamedRowCreator.ThreeColumnRow("", "", "", "", "");
                instrumentSoftwareTable.addChild(ref emtyRow);
            }
            return instrumentSoftwareTable;
        }
        /// <summary>
        /// Same channel scan as the base table, but it collects every channel above 0; in
        /// selected-only mode, the default and the mode used by the caller, a channel also needs
        /// IsSelected_n to be true. Returns null instead of an empty table, which makes the caller
        /// leave the table out.
        /// </summary>
        private static ICustomerReportItem GetModulSoftwareTable(BinSection moduleSelectionActivityBinSection, bool onlySelectedModules = true)
        {
            ICustomerReportItem instrumentSoftwareTable = NamedTableCreator.ThreeColumnTable(NineFocusText.Modules, "", NineFocusText.Module, Text.SerialNumber, Text.SoftwareVersion);

            int channelNo = 1;
            bool moduleRowsAdded = false;
            while (true)
            {
                int moduleChannel = moduleSelectionActivityBinSection.GetValueAsInt(
                    "ModuleChannel_" + channelNo,
                    "");
                if (moduleChannel > 0)
                {
                    bool isModuleSelected = true;
                    if (onlySelectedModules)
                    {
                        // IsSelected_n is read only in selected-only mode; otherwise every
                        // positive channel gets a row.
                        isModuleSelected = moduleSelectionActivityBinSection.GetValueAsBool(
                            "IsSelected_" + channelNo,
                            "");
                    }
                    if (isModuleSelected)
                    {
                        ICustomerReportItem row = GetModulSoftwareTableRow(moduleSelectionActivityBinSection, "_" + channelNo);
                        if (row != null)
                        {
                            instrumentSoftwareTable.addChild(ref row);
                            moduleRowsAdded = true;
                        }
                    }
                }
                // Zero channels belong to the base table and are skipped here; a negative value
                // ends the scan.
                if (moduleChannel < 0)
                {
                    break;
                }
                channelNo++;
            }

            if (!moduleRowsAdded)
            {
                return null;
            }

            return instrumentSoftwareTable;
        }

        /// <summary>
        /// Builds one row from ModuleName, ModuleSerialNumber and SoftwareVersion with the postfix
        /// appended, e.g. "_3" reads ModuleName_3. Only a null module name suppresses the row;
        /// serial number and version are placed as read, even when null or empty.
        /// </summary>
        private static ICustomerReportItem GetModulSoftwareTableRow(BinSection moduleSelectionActivityBinSection, string modulPostfix)
        {
            string moduleName = moduleSelectionActivityBinSection.GetValueAsString("ModuleName" + modulPostfix,
                "");
            if (moduleName == null)
            {
                return null;
            }

            string moduleSerialNumber = moduleSelectionActivityBinSection.GetValueAsString(
                "ModuleSerialNumber" + modulPostfix,
                "");
            string moduleSoftwareVersion = moduleSelectionActivityBinSection.GetValueAsString(
                "SoftwareVersion" + modulPostfix,
                "");

            return NamedRowCreator.ThreeColumnRow("", "", moduleName, moduleSerialNumber, moduleSoftwareVersion);
        }
        #endregion

        #region Visual checks and cleaning
        /// <summary>
        /// adds the “Visual Checks and Cleaning” chapter including all checklists of the visual checks activity.
        /// </summary>
        internal static void AddVisualChecksAndCleaningSection(TypeOfReport reportType, ref ICustomerReportItem mainContentItem,
            ref ICustomerReport finalReport)
        {
            //get the activity result for visual and clean checks
            BinSection visualChecksActivityResult = BinReportReader.GetLastBinSelectionWithIDContains(
                "IReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks",
                mainContentItem);

            // Without a visual checks activity result the chapter is left out.
            if (visualChecksActivityResult == null)
            {
                return;
            }

            ICustomerReportItem visualCleanSection = new Section("", "", NineFocusText.VisualInspectionAndCleaningChapterTitle, "");

            // NoOfChecklists drives the loop; a negative count returns before the section is
            // appended, while a count of zero still appends an empty chapter below.
            int checkListCount = visualChecksActivityResult.GetValueAsInt("NoOfChecklists",
               "");
            if (checkListCount < 0)
            {
                return;
            }

            for (int checkListNo = 1; checkListNo <= checkListCount; checkListNo++)
            {
                // Each checklist is named by ChecklistName_1 to ChecklistName_n and then searched
                // for by that name inside the activity result; a name that matches no section is
                // skipped without a log entry.
                string checkListName = visualChecksActivityResult.GetValueAsString("ChecklistName_" + checkListNo);

                BinSection checkListBinSection = BinReportReader.GetLastBinSelectionWithIDContains(checkListName, visualChecksActivityResult);

                if (checkListBinSection != null)
                {
                    //set the default header
                    checkListBinSection.ReplaceValue("TableColumnLabel_1", BalanceText.Task, EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnLabel_2", WorkflowBaseText.Result, EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnLabel_3", "", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnLabel_4", "", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnLabel_5", "", EValueType.String);
                    //set the default mapping
                    checkListBinSection.ReplaceValue("TableColumnMappingKey_1", "TextKey", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnMappingKey_2", "Option", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnMappingKey_3", "", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnMappingKey_4", "", EValueType.String);
                    checkListBinSection.ReplaceValue("TableColumnMappingKey_5", "", EValueType.String);

                    // The labels and mapping keys above are written into the checklist's own bin
                    // section before it is converted, giving a two-column layout: task text from
                    // TextKey and result from Option, with columns 3 to 5 cleared. The section
                    // keeps these values after this call.
                    ICustomerReportItem checkListTable = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(checkListBinSection, NamedTableType.TwoColumnTable);
                    // A failed conversion only logs the checklist name; the remaining checklists
                    // are still processed.
                    if (checkListTable != null)
                    {
                        visualCleanSection.addChild(ref checkListTable);
                    }
                    else
                    {
                        (new Logger()).Error("Error: Visual Checks and Cleaning Table could not be created for Checklist: " + checkListName);
                    }
                }
            }

            // The chapter is appended even when none of its checklist tables could be built.
            finalReport.addItemToMainContent(visualCleanSection);
        }

        #endregion

        #region Verification and functional checks
        /// <summary>
        /// adds the “Verification and Functional Checks” chapter if the output of “Function Tests Activity” is available.
        /// Following tables should be created:
        /// 1) “Base Unit” table
        /// - Output of “Function Tests Activity”.
        /// 2) “Pressure Sensor” Table
        /// - Output of the pressure sensor test method result
        /// </summary>
        public static void AddVerificationAndFunctionalChecksSectionIfAvailable(TypeOfReport reportType,
            ref ICustomerReportItem mainContentItem, ref ICustomerReport finalReport)
        {
            // try to get the FunctionTestsActivity result, if not available continue
            BinSection functionTestsActivityResult = BinReportReader.GetLastBinSelectionWithIDContains(
                           "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.FunctionTestsActivity",
                           mainContentItem);

            if (functionTestsActivityResult == null)
            { // no ft result can be created
                return;
            }

            // The section is created only once the function tests result exists; it is appended
            // even if the base unit table fails, and then holds only the pressure sensor table, or
            // nothing.
            Section verificationAndFunctionalChecksSection =
                new Section("", "", NineFocusText.VerificationAndFunctionalChecks, "", "");
            ///////// Base Unit Table creation
            string tableLabel = NineFocusText.BaseUnitTitle;
            // The remark label is updated with the base unit title before the table label and
            // column settings are written; all of these change the function tests result section
            // in place.
            WorkflowBase.WorkflowPro.Report.FinalReportHelper.UpdateRemarkLabel(ref functionTestsActivityResult, tableLabel);
            //set the default header
            functionTestsActivityResult.ReplaceValue("TableLabel", tableLabel, EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnLabel_1", NineFocusText.InterfaceTest,
                EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnLabel_2", NineFocusText.Requirement,
                EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnLabel_3", WorkflowBaseText.Result, EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnLabel_4", "", EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnLabel_5", "", EValueType.String);
            //set the default mapping
            functionTestsActivityResult.ReplaceValue("TableColumnMappingKey_1",
                "Identifier", EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnMappingKey_2",
                "Instruction", EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnMappingKey_3",
                "Option", EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnMappingKey_4", "",
                EValueType.String);
            functionTestsActivityResult.ReplaceValue("TableColumnMappingKey_5", "",
                EValueType.String);
            // Identifier, Instruction and Option map to the interface test, requirement and result
            // columns, while columns 4 and 5 get empty labels and keys; the labeled five-column
            // layout shows the TableLabel set above as its title.
            ICustomerReportItem baseUnitTable = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(functionTestsActivityResult, NamedTableType.LabeledFiveColumnsTable);
            if (baseUnitTable != null)
            {
                verificationAndFunctionalChecksSection.addChild(ref baseUnitTable);
            }
            else
            {
                (new Logger()).Error("Error: Interfaces base Table could not be created");
            }

            //Create and add the pressuer sensor table
            AddPressureSensorTableToSection(functionTestsActivityResult, ref verificationAndFunctionalChecksSection);

            // Appended last, so the pressure sensor table follows the base unit table inside the
            // chapter.
            finalReport.addItemToMainContent(verificationAndFunctionalChecksSection);
        }
        #endregion

        #region module result tables

        /// <summary>Add all result tables specific to the input modul type and test into the given section</summary>
        /// <param name="reportType">the type of repor</param>
        /// <param name="modulType">the type of input modul for which the result table shout be added to the section</param>
        /// <param name="mainContentItem">the BinData MainContent object for the current modul(_in) activities,
        ///                 the activity type is for example an NewDmmActivity orModulDoSensorDesActivity</param>
        /// <param name="reportSection">the report section where the result table has to be added to</param>
        public static void AddAllInterfaceTestResultTablesToReportSection(TypeOfReport reportType, ModuleType modulType,
            ICustomerReportItem mainContentItem, ref Section reportSection)
        {
            BinSection lastInterfaceTestBinSection = null;
            // With no activity ID for this report and module type there is nothing to search for,
            // and the method returns without logging, unlike the sensor variant, which logs an
            // error.
            string activityBinSelectionID = GetActivityBinSelectionID(reportType, modulType);
            if (activityBinSelectionID == null)
            {
                return;
            }

            bool hasInterfaceTestActivityOutput = true;
            while (hasInterfaceTestActivityOutput)
            {
                // The previous hit is passed as a cursor, so each pass returns the next matching
                // activity result; the first pass starts from null. The loop ends only when no
                // further match is found, so every matching activity run adds its own table.
                BinSection interfaceTestBinSection = BinReportReader.GetNextBinSelectionWithIDContains(activityBinSelectionID, mainContentItem, lastInterfaceTestBinSection);
                if (interfaceTestBinSection == null)
                {
                    hasInterfaceTestActivityOutput = false;
                    continue;
                }
                // Only DoSensorDes and Dmm are turned into tables here; any other module type logs
                // one error per matching result and adds nothing.
                if (modulType == ModuleType.DoSensorDes)
                {
                    AddOneDoSensorDesResultTablesToSection(interfaceTestBinSection, ref reportSection);
                }
                else
                if (modulType == ModuleType.Dmm)
                {
                    AddOneDmmResultTablesToSection(interfaceTestBinSection, ref reportSection);
                }
                else
                {
                    (new Logger()).Error("Error: Not supported Module Type in method AddAllInterfaceTestResultTablesToReportSection: " + modulType.ToString());
                }
                // The cursor also moves on after the unsupported-type branch; otherwise the next
                // search would start from the same point again.
                lastInterfaceTestBinSection = interfaceTestBinSection;
            }
        }

        private static void AddOneDmmResultTablesToSection(BinSection newDmmActivityBinSection, ref Section reportSection)
        {
            // A null section or null target adds nothing and logs nothing.
            if (newDmmActivityBinSection == null || reportSection == null)
            {
                return;
            }

            string channelVal = newDmmActivityBinSection.GetValueAsString("Channel");
            if (String.IsNullOrEmpty(channelVal))
            {
                channelVal = "-";
            }

            // The title carries the channel, e.g. channel "2" gives the Dmm title followed by
            // "(Channel: 2)" using the NineFocusText labels; an empty or missing channel shows
            // "-".
            string tableTitle = NineFocusText.DmmOptionalTitle + " (" + NineFocusText.Channel + ": " + channelVal + ")";
            // The remark label and the table label get the same title; the column layout then
            // matches the base unit table, with Identifier, Instruction and Option as interface
            // test, requirement and result.
            WorkflowBase.WorkflowPro.Report.FinalReportHelper.UpdateRemarkLabel(ref newDmmActivityBinSection, tableTitle);

            //set the default header
            newDmmActivityBinSection.ReplaceValue("TableLabel", tableTitle, EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnLabel_1", NineFocusText.InterfaceTest,
                EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnLabel_2", NineFocusText.Requirement,
                EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnLabel_3", WorkflowBaseText.Result, EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnLabel_4", "", EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnLabel_5", "", EValueType.String);
            //set the default mapping
            newDmmActivityBinSection.ReplaceValue("TableColumnMappingKey_1",
                "Identifier", EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnMappingKey_2",
                "Instruction", EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnMappingKey_3",
                "Option", EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnMappingKey_4", "",
                EValueType.String);
            newDmmActivityBinSection.ReplaceValue("TableColumnMappingKey_5", "",
                EValueType.String);

            // A failed conversion is only logged, and the section is left unchanged.
            ICustomerReportItem interfaceTestTable = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(newDmmActivityBinSection, NamedTableType.LabeledFiveColumnsTable);
            if (interfaceTestTable != null)
            {
                reportSection.addChild(ref interfaceTestTable);
            }
            else
            {
                (new Logger()).Error("Error: Interfaces base Table could not be created");
            }
        }

        /// <summary>
        /// Builds a one-row table for the DO sensor cap expiry check. The result and serial number
        /// come from the MethodResult_DoCapVerificationTest XML found inside the activity result;
        /// when that conversion yields null they come from the activity's checklist values instead.
        /// </summary>
        private static void AddOneDoSensorDesResultTablesToSection(BinSection newDoSensorDesActivityBinSection, ref Section reportSection)
        {
            if (newDoSensorDesActivityBinSection == null || reportSection == null)
            {
                return;
            }

            // get the resultXML from the activity result
            XDocument resultXML = BinSectionConverter.ConverterBinSectionToXDocument(BinReportReader.GetNextBinSelectionWithIDContains("XDocument::MethodResult_DoCapVerificationTest", newDoSensorDesActivityBinSection));
            string serialNumberVal;
            string optionVal;
            if (resultXML == null)
            {
                (new Logger()).Error("Error: Result XML for DoSensorDes Activity is null, can not create the report result table");
                // Fallback: the serial number comes from SensorSerialNumber, and the result from
                // the Option value of the checklist row whose Identifier equals the DO cap
                // verification title. The postfix of that Identifier key is appended to "Option",
                // e.g. a postfix "_2" reads Option_2; with no such row the result is "-".
                serialNumberVal = newDoSensorDesActivityBinSection.GetValueAsString("SensorSerialNumber");
                string validationPostfixText = newDoSensorDesActivityBinSection.GetPostfixOfFirstKeyValue("Identifier", NineFocusText.DoCapVerificationTitle);
                if (validationPostfixText != null)
                {
                    string optionKey = "Option" + validationPostfixText;
                    optionVal = newDoSensorDesActivityBinSection.GetValueAsString(optionKey);
                }
                else
                {
                    optionVal = "-";
                }
            }
            else
            {
                // With XML, the result cell is the ToString of GetOverallResult and the serial
                // number is the first serial_number parameter.
                optionVal = XmlHelper.GetOverallResult(resultXML).ToString();
                serialNumberVal = XmlHelper.GetFirstParamValue(resultXML, "serial_number");
            }

            // The serial number may be null from either source; C# string concatenation treats
            // null as empty, so the title then ends in an empty gap after the SN label.
            string tableTitle = "oDO sensor cap (" + NineFocusText.SN + ": " + serialNumberVal + ")";
            WorkflowBase.WorkflowPro.Report.FinalReportHelper.UpdateRemarkLabel(ref newDoSensorDesActivityBinSection, tableTitle);

            // The table always gets exactly one row and is always added, whichever source supplied
            // the values. Unlike the Dmm path, no bin labels are rewritten; the table is built
            // directly.
            ICustomerReportItem interfaceTestTable = NamedTableCreator.NamedTable(NamedTableType.LabeledFiveColumnsTable, tableTitle, "", NineFocusText.InterfaceTest, NineFocusText.Requirement, WorkflowBaseText.Result, "", "");
            ICustomerReportItem tableRow = NamedRowCreator.NamedRow(NamedRowType.LabeledFiveColumnsRow, "", "", NineFocusText.oDoSensorCapExpiryDate, NineFocusText.TheExpiryDateMustBeInTheFuture, optionVal, "", "");
            interfaceTestTable.addChild(ref tableRow);

            reportSection.addChild(ref interfaceTestTable);

        }
        #endregion

        #region sensor result tables
        /// <summary>depending on the result immidate try to add result table(s) for the given type</summary>
        /// <param name="sensorType">the type of the sensor for which the result table shout be created</param>
        /// <param name="mainContentItemOfBinData">the BinData MainContent object for the current sensor activities</param>
        /// <param name="sensorInputSection">the report object, a result table section shuld be added to this object</param>
        public static void AddAllSensorResultTablesToSection(TypeOfReport reportType, ModuleType sensorType, ICustomerReportItem mainContentItemOfBinData, ref Section sensorInputSection)
        {
            BinSection lastBinSelection = null;
            // Unmapped report or module types log an error and add nothing.
            string activityBinSelectionID = GetActivityBinSelectionID(reportType, sensorType);
            if (activityBinSelectionID == null)
            {
                (new Logger()).Error("Error: Not supported Sensor Type, can not create the report result table");
                return;
            }

            bool cointune = true;
            while (cointune)
            {
                // Same cursor pattern as the interface test loop: each pass gets the next activity
                // result after the previous one, and a null result ends the loop.
                BinSection activityResultBinSection = BinReportReader.GetNextBinSelectionWithIDContains(activityBinSelectionID, mainContentItemOfBinData, lastBinSelection);
                if (activityResultBinSection == null)
                {
                    cointune = false;
                    continue;
                }
                // The cursor moves forward before any table work, so results that produce no table
                // still advance the search.
                lastBinSelection = activityResultBinSection;
                // The default label is built from the activity's SensorType plus serial number or
                // channel; it serves as the fallback title of the measured table and as the title
                // of the interface table.
                string defaultTableLabel = GetResultTableTitleFromBinSection(activityResultBinSection, sensorType);
                // The functional test report shows no measured sensor tables, only the stirrer
                // interface table.
                if (reportType != TypeOfReport.FunctionalTest)
                {
                    bool isResultFound = AddOneSensorResultTablesToSection(reportType, sensorType, activityResultBinSection, ref sensorInputSection, defaultTableLabel);
                    if (isResultFound)
                    {
                        // Once a measured table is added, the interface table that follows gets an
                        // empty title, and its remark label is not updated.
                        defaultTableLabel = "";
                    }
                }

                // The stirrer interface table is tried for every report type, including functional
                // test reports, but only for sensor modules that have a stirrer interface.
                if (NineFocusWorkflowHelper.IsModuleWithStirrerInterface(sensorType)
                    && NineFocusWorkflowHelper.IsSensorModul(sensorType))
                {
                    AddInterfaceTestTableToSection(sensorType, activityResultBinSection, sensorInputSection, defaultTableLabel);
                }
            }
        }

        /// <summary>
        /// For Dmm, SensorType "X" with channel "3" gives "X (Channel: 3)"; for other types serial
        /// "123" gives "X (SN: 123)", with both labels taken from NineFocusText. A missing value
        /// becomes " -" with a leading space, so the text reads "X (SN:  -)". An empty SensorType
        /// returns an empty title without reading channel or serial.
        /// </summary>
        private static string GetResultTableTitleFromBinSection(BinSection modulActivityBinSection, ModuleType sensorType)
        {
            string retVal = string.Empty;
            string sensorTypeVal = modulActivityBinSection.GetValueAsString("SensorType");

            if (string.IsNullOrEmpty(sensorTypeVal))
            {
                return retVal;
            }

            if (sensorType == ModuleType.Dmm)
            {
                string channelVal = modulActivityBinSection.GetValueAsString("Channel");
                if (String.IsNullOrEmpty(channelVal))
                {
                    channelVal = " -";
                }

                retVal = sensorTypeVal + " (" + NineFocusText.Channel + ": " + channelVal + ")";
                return retVal;
            }

            string serialNumberVal = modulActivityBinSection.GetValueAsString("SensorSerialNumber");
            if (String.IsNullOrEmpty(serialNumberVal))
            {
                serialNumberVal = " -";
            }
            retVal = sensorTypeVal + " (" + NineFocusText.SN + ": " + serialNumberVal + ")";

            return retVal;
        }
        /// <summary>
        /// The table has the labeled five-column layout with interface test, requirement and result
        /// headers, but it is added only when a stirrer row exists; an empty title skips the remark
        /// label update and leaves the table untitled.
        /// </summary>
        private static void AddInterfaceTestTableToSection(ModuleType sensorType, BinSection activityBinSection,
            Section sensorInputSection, string title)
        {
            if (!String.IsNullOrEmpty(title))
            {
                WorkflowBase.WorkflowPro.Report.FinalReportHelper.UpdateRemarkLabel(ref activityBinSection, title);
            }
            //interface testdata of sensor modul
            //create the resule table
            ICustomerReportItem interfaceTestTable = NamedTableCreator.NamedTable(NamedTableType.LabeledFiveColumnsTable, title, "", NineFocusText.InterfaceTest, NineFocusText.Requirement, WorkflowBaseText.Result, "", "");
            ICustomerReportItem interfaceTestStirrerTestRow = GetStirrerTestRow(NamedRowType.LabeledFiveColumnsRow, sensorType, activityBinSection);
            if (interfaceTestStirrerTestRow != null)
            {
                interfaceTestTable.addChild(ref interfaceTestStirrerTestRow);
                sensorInputSection.addChild(ref interfaceTestTable);
            }

        }
        /// <summary>
        /// Prefers the last child whose ID contains MethodResult_StirrerTest, read as XML, and
        /// takes overall_status from its first LarsEasyMixStirrerRecord. If any step fails (no such
        /// child, a child that is not a BinSection, no XML, or no such record), the checklist value
        /// is used, so a row is returned whenever the module has a stirrer interface and the
        /// section is set.
        /// </summary>
        private static ICustomerReportItem GetStirrerTestRow(NamedRowType namedRowType, ModuleType sensorType, BinSection activityBinSection)
        {
            if (!NineFocusWorkflowHelper.IsModuleWithStirrerInterface(sensorType) || activityBinSection == null)
            { // no stirrer test can be created
                return null;
            }
            List<ICustomerReportItem> stirrerTestResults = activityBinSection.getChildrenWhereIdContains("MethodResult_StirrerTest");
            if (stirrerTestResults == null || stirrerTestResults.Count < 1)
            { // try to get the stirrer test result from checklist
                return GetStirrerTestRowFromChecklist(namedRowType, activityBinSection);
            }
            // The last matching child is used, so when the stirrer test ran more than once only
            // the final run is reported.
            BinSection stirrerTestResult = stirrerTestResults[stirrerTestResults.Count - 1] as BinSection;
            if (stirrerTestResult == null)
            { // try to get the stirrer test result from checklist
                return GetStirrerTestRowFromChecklist(namedRowType, activityBinSection);
            }
            XDocument stirrerResultXML = BinSectionConverter.ConverterBinSectionToXDocument(stirrerTestResult);
            if (stirrerResultXML == null)
            { // try to get the stirrer test result from checklist
                return GetStirrerTestRowFromChecklist(namedRowType, activityBinSection);
            }

            XDocument stirrerResultRecord = XmlHelper.GetFirstRecordByType(stirrerResultXML, "LarsEasyMixStirrerRecord");
            if (stirrerResultRecord == null)
            { // try to get the stirrer test result from checklist
                return GetStirrerTestRowFromChecklist(namedRowType, activityBinSection);
            }

            //get the result as textto be showed in the _report_
            string stirrerResult = XmlHelper.GetTextFromNineFocusEStatusValue(XmlHelper.GetFirstParamValue(stirrerResultRecord, "overall_status"));

            // The status value is turned into display text by GetTextFromNineFocusEStatusValue;
            // label and requirement are the same as in the checklist fallback, so both sources
            // give rows of the same form.
            return NamedRowCreator.NamedRow(namedRowType, "", "", NineFocusText.StirrerTest, NineFocusText.StirrerTestIsSuccessful, stirrerResult, "", "");
        }
        /// <summary>
        /// Reads the checklist row whose Identifier equals the stirrer test label and takes its
        /// Option value through the key postfix; with no such row the result cell shows the member
        /// name of ExecutorResult.NotAvailable.
        /// </summary>
        private static ICustomerReportItem GetStirrerTestRowFromChecklist(NamedRowType namedRowType, BinSection activityBinSection)
        {
            string validationPostfixText = activityBinSection.GetPostfixOfFirstKeyValue("Identifier", NineFocusText.StirrerTest);
            string optionVal;
            if (validationPostfixText != null)
            {
                string optionKey = "Option" + validationPostfixText;
                optionVal = activityBinSection.GetValueAsString(optionKey);
            }
            else
            {
                optionVal = ExecutorResult.NotAvailable.ToString();
            }
            return NamedRowCreator.NamedRow(namedRowType, "", "", NineFocusText.StirrerTest, NineFocusText.StirrerTestIsSuccessful, optionVal, "", "");

        }

        /// <summary>
        /// get the acitivity ID (incl. postfix). E.g. "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon.AmmPhRedoxIonMaintenanceActivity"
        /// </summary>
        /// <param name="reportType">Mainteinance or  Functional test report</param>
        /// <param name="moduleType">the type of the input module</param>
        /// <returns>acitivity ID (incl. postfix)</returns>
        public static string GetActivityBinSelectionID(TypeOfReport reportType, ModuleType moduleType)
        {
            // Only maintenance and functional test reports map to an activity; every other report
            // type returns null and its module results are skipped.
            if (TypeOfReport.Maintenance == reportType || TypeOfReport.FunctionalTest == reportType)
            {
                // NineFocus maps to the function tests activity, and SbDes, DoSensorDes and Dmm
                // return the same ID for both report types. Callers match these IDs as parts of
                // section IDs, so each string has to stay contained in the section IDs written for
                // its activity.
                switch (moduleType)
                {
                    case ModuleType.NineFocus:
                        return "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.FunctionTestsActivity";
                    case ModuleType.AmmPhRedoxIon:
                        // AmmPhRedoxIon and AmmCond use a workflow activity in the functional test
                        // report and a maintenance activity in the maintenance report.
                        return TypeOfReport.Maintenance == reportType ? "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon.AmmPhRedoxIonMaintenanceActivity"
                        : "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmPhRedoxIon.AmmPhRedoxIonFtWorkflowActivity";
                    case ModuleType.AmmCond:
                        return TypeOfReport.Maintenance == reportType ? "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond.AmmCondMaintenanceActivity"
                             : "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmCond.AmmCondFtWorkflowActivity";
                    case ModuleType.SbDesPhRedox:
                        return "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesPhRedox.SbDesPhRedoxMaintenanceActivity";
                    case ModuleType.SbDesCond:
                        return "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesCond.SbDesCondMaintenanceActivity";
                    case ModuleType.DoSensorDes:
                        return "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.DoCapVerification.DoCapVerificationTestActivity";
                    case ModuleType.Dmm:
                        return "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm.DmmTestsActivity";
                    // Module types not listed here, such as None, give null.
                    default:
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// add the result tables for the given type
        /// </summary>
        /// <param name="reportType">Mainteinance or  Functional test report</param>
        /// <param name="sensorType">the type of the sensor for which the result table shout be created</param>
        /// <param name="activityResultBinSection">the BinSection object that contins the test result</param>
        /// <param name="sensorInputSection">the report object, a result table section should be added to this object</param>
        /// <param name="defaultTableLabel">use this text by creting the result table label, if this value is null en empty</param>
        public static bool AddOneSensorResultTablesToSection(TypeOfReport reportType, ModuleType sensorType, BinSection activityResultBinSection,
            ref Section sensorInputSection, string defaultTableLabel)
        {
            // The first XDocument child of the activity result is required; without it, or when it
            // can't be converted, the method returns false and adds nothing.
            BinSection xmlResultBinSection = BinReportReader.GetNextXDocumentBinSelection(activityResultBinSection, null);
            if (xmlResultBinSection == null)
            {
                return false;
            }
            XDocument xmlSensorResult = BinSectionConverter.ConverterBinSectionToXDocument(xmlResultBinSection);
            if (xmlSensorResult == null)
            {
                return false;
            }
            // get the result table label
            int chNo = -1;

            // Passing chNo = -1 means the label never gets a channel suffix. The label comes from
            // the XML's LarsModule record when present, otherwise from the caller's default label,
            // and the remark label is set to the same text.
            string resultTableLabel = GetSensorResultTableLabelFromXML(xmlSensorResult, chNo, defaultTableLabel);
            WorkflowBase.WorkflowPro.Report.FinalReportHelper.UpdateRemarkLabel(ref activityResultBinSection, resultTableLabel);
            // get the std result table
            NamedTable resultTable = GetStdSensorResultTable(NamedTableType.LabeledFourColumnsTable, resultTableLabel);
            if (resultTable == null)
            {
                (new Logger()).Error("Error: Result Table could not be created for Sensor Type: " + sensorType.ToString());
                return false;
            }
            // get the test result table rows and add it to the result table
            bool rowCreated = false;
            // Each pass turns one XML result into rows, then moves to the next XDocument child
            // after the current one; the loop ends when that conversion yields null. The first XML
            // that yields no rows logs its record type and stops the loop, while rows from earlier
            // XML stay in the table.
            while (xmlSensorResult != null)
            {
                List<NamedRow> testPointRowsByRecord = GetAllTestPointsFromSensorResultAsResultRows(NamedRowType.LabeledFourColumnsRow, xmlSensorResult, sensorType);
                if (testPointRowsByRecord != null && testPointRowsByRecord.Count > 0)
                {
                    // add it to the Result table
                    foreach (var resultRow in testPointRowsByRecord)
                    {
                        ICustomerReportItem resultRowItem = resultRow;
                        resultTable.addChild(ref resultRowItem);
                        rowCreated = true;
                    }
                }
                else
                {
                    Logger logger = new Logger();
                    string xmlType = XmlHelper.GetTypeOfTheFirstRecord(xmlSensorResult);
                    logger.Error("Error: Can not create an entry in the result table for type: " + xmlType);
                    break;
                }
                xmlResultBinSection = BinReportReader.GetNextXDocumentBinSelection(activityResultBinSection, xmlResultBinSection);
                xmlSensorResult = BinSectionConverter.ConverterBinSectionToXDocument(xmlResultBinSection);
            }
            // A table without rows is dropped and false is returned, so the caller keeps its
            // default label for the interface table.
            if (!rowCreated)
            {
                return false;
            }


            ICustomerReportItem tableItem = resultTable;
            sensorInputSection.addChild(ref tableItem);

            // True is returned only after the table has been added to the section.
            return true;
        }

        /// <summary>
        /// create the Pressure Sensor Result Table and add it to the Verification and Functional Checks Section of the mainContentItem
        /// </summary>
        /// <param name="functionTestsActivityBinSection">the BinData/ xml, type:LarsFunctionalTestsResultRecord</param>
        /// <param name="parentSection">the section the table should be added to</param>
        private static void AddPressureSensorTableToSection(BinSection functionTestsActivityBinSection, ref Section parentSection)
        {
            // The pressure sensor XML is looked up inside the function tests result by the
            // MethodResult_PressureSensorTest ID part; a missing section or XML that can't be
            // converted adds nothing.
            BinSection xmlResultBinSection = BinReportReader.GetNextBinSelectionWithIDContains("::XDocument::MethodResult_PressureSensorTest", functionTestsActivityBinSection);
            if (xmlResultBinSection == null)
            {
                return;
            }
            XDocument xmlSensorResult = BinSectionConverter.ConverterBinSectionToXDocument(xmlResultBinSection);
            if (xmlSensorResult == null)
            {
                return;
            }
            // The title is the pressure sensor text, plus the barometer serial number when one
            // exists.
            string resultTableLabel = GetPressureSensorResultTableLabel(xmlSensorResult);

            NamedTable resultTable = GetStdSensorResultTable(NamedTableType.LabeledFourColumnsTable, resultTableLabel);
            if (resultTable == null)
            {
                (new Logger()).Error("Error: PressureSensor Result Table could not be created");
                return;
            }

            //  Expected value: reference_value mbar
            string expectedValueVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "reference_value");
            // A missing reference value shows "-"; the unit parameter is an integer text converted
            // by GetEServiceFTUnitStringFromIntegerString, and the cell is the value, a space and
            // that unit text.
            if (String.IsNullOrEmpty(expectedValueVal))
            {
                expectedValueVal = "-";
            }
            string unitVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "reference_value_uint");
            if (String.IsNullOrEmpty(unitVal))
            {
                unitVal = "";
            }
            unitVal = XmlHelper.GetEServiceFTUnitStringFromIntegerString(unitVal);
            expectedValueVal = expectedValueVal + " " + unitVal;

            //  Measured Value: measured_value mbar
            string measuredValueVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "measured_value");
            // The measured value follows the same rule, using measured_value and
            // measured_value_uint.
            if (String.IsNullOrEmpty(measuredValueVal))
            {
                measuredValueVal = "-";
            }
            unitVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "measured_value_uint");
            if (String.IsNullOrEmpty(unitVal))
            {
                unitVal = "";
            }
            unitVal = XmlHelper.GetEServiceFTUnitStringFromIntegerString(unitVal);
            measuredValueVal = measuredValueVal + " " + unitVal;

            //Max Tolerance: evaluation_value
            string maxTolaranceVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "evaluation_value");
            // The tolerance stays "-" unless the text parses (invariant culture) to a number
            // strictly between 0 and 1, which is shown as a percentage with two decimals: 0.05
            // becomes 5 and then "5.00 %". Values of 0, 1 or more, negative or unparseable values
            // keep "-".
            string maxTolaranceValPercent = "-";
            if (!String.IsNullOrEmpty(maxTolaranceVal))
            {
                if (double.TryParse(maxTolaranceVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double maxTolaranceDouble))
                {
                    if (0 < maxTolaranceDouble && 1 > maxTolaranceDouble)
                    {
                        maxTolaranceDouble *= 100;
                        maxTolaranceValPercent = maxTolaranceDouble.ToString("F2") + " %";
                    }
                }
            }

            //  Result: overall_status
            string resultVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "overall_status");
            // A missing status becomes "-" before conversion, so GetTextFromNineFocusEStatusValue
            // also receives "-" and decides what is shown.
            if (String.IsNullOrEmpty(resultVal))
            {
                resultVal = "-";
            }
            resultVal = XmlHelper.GetTextFromNineFocusEStatusValue(resultVal);


            // One row only, labelled PressureValue: expected, measured, tolerance and result, in
            // the order of the four headers from GetStdSensorResultTable.
            ICustomerReportItem tableRow = NamedRowCreator.NamedRow(NamedRowType.LabeledFourColumnsRow, NineFocusText.PressureValue, "", expectedValueVal, measuredValueVal, maxTolaranceValPercent, resultVal, "");
            resultTable.addChild(ref tableRow);

            ICustomerReportItem tableItem = resultTable;
            parentSection.addChild(ref tableItem);
        }

        /// <summary>
        /// create an empty result table with title and column names
        /// </summary>
        /// <param name="tableType">the type of the table, e.g. NamedTableType.LabeledFourColumnsTable</param>
        /// <param name="tableLabel">the label / title of the table</param>
        protected static NamedTable GetStdSensorResultTable(NamedTableType tableType, string tableLabel)
        {
            // Only the labeled four-column type yields a table; any other type returns null, and
            // the callers then log and skip the table.
            if (NamedTableType.LabeledFourColumnsTable == tableType)
            {
                return NamedTableCreator.NamedTable(tableType, tableLabel, "", NineFocusText.ExpectedValue,
                    NineFocusText.MeasuredValue, NineFocusText.MaxTolerance, NineFocusText.Result, "");
            }
            return null;
        }

        /// <summary>
        /// create a std NamedRow for the given test point (xml record)
        /// </summary>
        /// <param name="rowType">the type of the row, e.g. NamedRowType.LabeledFourColumnsRow</param>
        /// <param name="stdTestParameters">the xml tag that is representing the test parameters</param>
        /// <param name="stdTestPoint">the xml tag that is representing the test point</param>
        /// <param name="rowLabel">the label / title of the row</param>
        /// <param name="sensorType">the type of the sensor</param>
        /// <param name="lastTestParameters">if this value is not null it can be used to set the measured value</param>
        private static NamedRow GetStdNineFocusTestPointAsResultRow(NamedRowType rowType, XDocument stdTestParameters,
            XDocument stdTestPoint, string rowLabel, ModuleType sensorType, XDocument lastTestParameters)
        {
            // If either record is missing, no row is made; callers drop null rows.
            if (stdTestParameters == null || stdTestPoint == null)
            {
                return null;
            }
            //get the expected value from the test point
            string expectedValueVal = GetStdNineFocusTestPointAsResultRow_GetExpectedValue(stdTestPoint);
            // For the high-impedance pH mV row, when the expected text contains "0E-16" and an
            // earlier parameters record exists, the expected cell shows that earlier record's
            // measured value with unit instead. The label must equal the high-impedance label
            // exactly here, while the tolerance lookup uses a prefix match.
            if (lastTestParameters != null && rowLabel.Equals(NineFocusConstants.PredefinedResultLabels_PhMv_HIGH_IMPEDANCE)
                 && expectedValueVal.Contains("0E-16"))
            {
                expectedValueVal = GetStdNineFocusTestPointAsResultRow_GetMeasuredValue(lastTestParameters, "measured_value", "measured_value_unit");
            }

            //special cases

            //first the "dirtly" mV input pH redox module result
            //the init value = -1900 mV is ignored -> do not create the report row
            if (rowLabel.Equals(NineFocusConstants.PredefinedResultLabels_PhMv_Input) && GetStdNineFocusValueFromRecord(stdTestParameters, "nominal_value", "nominal_value_unit").Equals("-1900.0 mV"))
            {
                // The check compares formatted text, so it matches only when the nominal value
                // reads exactly -1900.0 and its unit text is mV.
                return null;
            }


            //get the measured value
            string measuredValueVal = GetStdNineFocusTestPointAsResultRow_GetMeasuredValue(stdTestPoint);
            //get the max tolerane from the task file
            string maxToleraneVal = GetStdNineFocusTestPointAsResultRow_GetMaxTolerance(sensorType, rowLabel);
            //get the test result (ok, not ok ..) from the test paramverter
            string resultVal = GetStdNineFocusTestPointAsResultRow_GetTestPointResult(stdTestParameters);

            //create the result row
            return NamedRowCreator.NamedRow(rowType, rowLabel, "", expectedValueVal, measuredValueVal, maxToleraneVal,
                                            resultVal, "");
        }
        /// <summary>
        /// The tolerance text depends on module family and row label: pH/redox modules tell high
        /// impedance, pH mV input and the three temperature labels apart by prefix; conductivity
        /// modules match the conductivity label exactly and temperature labels by prefix. Prefix
        /// matching is needed for temperature because GetRowLabelDictionary appends the resistor
        /// designation to the base label. Everything else, including ModuleType.None, gives "-".
        /// </summary>
        private static string GetStdNineFocusTestPointAsResultRow_GetMaxTolerance(ModuleType sensorType, string rowLabel)
        {
            if (ModuleType.AmmPhRedoxIon == sensorType || ModuleType.SbDesPhRedox == sensorType)
            {
                // High impedance is tested before the plain mV input label, so a label starting
                // with both gets the high-impedance tolerance.
                if (rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_PhMv_HIGH_IMPEDANCE))
                {
                    return NineFocusConstants.PredefinedTolerance_xxxPhRedox_HighImpedance;
                }
                else if (rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_PhMv_Input))
                {
                    return NineFocusConstants.PredefinedTolerance_xxxPhRedox_pHmV;
                }
                else if (rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_ExtTempInput)
                    || rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_IntTempInput)
                    || rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_TempInput))
                {
                    return NineFocusConstants.PredefinedTolerance_xxxPhRedox_Temperature;
                }
            }
            if (ModuleType.AmmCond == sensorType || ModuleType.SbDesCond == sensorType)
            {
                if (NineFocusConstants.PredefinedResultLabels_ConductivityInput.Equals(rowLabel))
                {
                    return NineFocusConstants.PredefinedTolerance_xxxCond_ConductivityInput;
                }
                else if (rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_ExtTempInput)
                    || rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_IntTempInput)
                    || rowLabel.StartsWith(NineFocusConstants.PredefinedResultLabels_TempInput))
                {
                    return NineFocusConstants.PredefinedTolerance_xxxCond_Temperature;
                }
            }
            return "-";
        }
        /// <summary>
        /// The parameter names for value and unit depend on the first record's type and come from
        /// XmlHelper; a unit is appended only when a value exists, giving "value unit" or "-".
        /// </summary>
        private static string GetStdNineFocusTestPointAsResultRow_GetExpectedValue(XDocument stdTestPoint)
        {
            if (stdTestPoint == null)
            {
                return "-";
            }
            //get the test record typ
            string testRecordTyp = XmlHelper.GetTypeOfTheFirstRecord(stdTestPoint);

            string certifiedValueParamName = XmlHelper.GetDefaultParamNameOfCertifiedValueFromTestPointRecordType(testRecordTyp);
            string certifiedValueUnitParamName = XmlHelper.GetDefaultParamNameOfCertifiedValueUnitFromTestPointRecordType(testRecordTyp);

            string retVal = XmlHelper.GetFirstParamValue(stdTestPoint, certifiedValueParamName);
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = "-";
            }
            else
            {
                string unitString = XmlHelper.GetFirstParamValue(stdTestPoint, certifiedValueUnitParamName);
                if (!string.IsNullOrEmpty(unitString))
                {
                    unitString = XmlHelper.GetTextFromNineFocus_ECommonUnitValue(unitString);
                    retVal = retVal + " " + unitString;
                }
            }
            return retVal;
        }
        /// <summary>
        /// The defaults read measured_value and measured_value_unit; the high-impedance case passes
        /// the same names explicitly for the earlier parameters record.
        /// </summary>
        private static string GetStdNineFocusTestPointAsResultRow_GetMeasuredValue(XDocument StdTestPoint, string paramNameMeasuredValue = "measured_value", string paramNameMeasuredValueUnit = "measured_value_unit") //"measured_value", "measured_value_unit"
        {
            return GetStdNineFocusValueFromRecord(StdTestPoint, paramNameMeasuredValue, paramNameMeasuredValueUnit);
        }
        /// <summary>
        /// Returns "-" when the value is missing or empty; otherwise the value, followed by a space
        /// and the unit text when a unit parameter exists. The "-1900.0 mV" comparison above
        /// depends on this exact format.
        /// </summary>
        private static string GetStdNineFocusValueFromRecord(XDocument StdTestPoint, string paramNameStdValue, string paramNameStdValueUnit)
        {
            string retVal = XmlHelper.GetFirstParamValue(StdTestPoint, paramNameStdValue); //"measured_value"
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = "-";
            }
            else
            {
                string unitString = XmlHelper.GetFirstParamValue(StdTestPoint, paramNameStdValueUnit); //"measured_value_unit"
                if (!string.IsNullOrEmpty(unitString))
                {
                    unitString = XmlHelper.GetTextFromNineFocus_ECommonUnitValue(unitString);
                    retVal = retVal + " " + unitString;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Reads the parameters record's "test" value by default; a missing status gives an empty
        /// cell rather than "-", otherwise the status text from GetTextFromNineFocusEStatusValue.
        /// </summary>
        private static string GetStdNineFocusTestPointAsResultRow_GetTestPointResult(XDocument stdTestParameters, string paramNameResultState = "test")
        {
            string retVal = XmlHelper.GetFirstParamValue(stdTestParameters, paramNameResultState);
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = "";
            }
            else
            {
                retVal = XmlHelper.GetTextFromNineFocusEStatusValue(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// get a List of NamedRows of the given record, each NamedRow represents a test point 
        /// </summary>
        /// <param name="RowType">the type of the row, e.g. NamedRowType.LabeledFourColumnsRow</param>
        /// <param name="testRecord">the record that contains all test parameters</param>
        /// <param name="sensorType">the type of the sensor</param>
        protected static List<NamedRow> GetAllTestPointsFromSensorResultAsResultRows(NamedRowType RowType, XDocument testRecord, ModuleType sensorType)
        {
            // A null record gives null; the caller treats null and an empty list alike, as no
            // rows.
            if (testRecord == null)
            {
                return null;
            }
            //get the row lable dictionary
            Dictionary<string, string> rowLabelDictionary = GetRowLabelDictionary(testRecord);

            // get the result tables by record
            string testParamRecodTyp = XmlHelper.GetTestParametersRecordTypeFromTestRecordType(XmlHelper.GetTypeOfTheFirstRecord(testRecord));
            // The label dictionary above is built once per test record and shared by all its
            // points. The type chain starts from the first record's type: test record type to
            // parameters type here, then to test point type inside the loop, and each parameters
            // record may hold several test point records, each of which becomes one row.
            Dictionary<string, XDocument> testParamRecords = XmlHelper.GetRecordDictionaryByType(testRecord, testParamRecodTyp);
            if (testParamRecords == null || testParamRecords.Count == 0)
            {
                return null;
            }

            List<NamedRow> retVal = new List<NamedRow>();
            // Holds the parameters record visited before the current one, in the dictionary's
            // enumeration order; it is set even when a record has no test points, and only the
            // high-impedance expected value reads it.
            XDocument lastTestParamRecord = null;
            foreach (KeyValuePair<string, XDocument> testParamRecord in testParamRecords)
            {
                // get the xml records that represent the test points of the test parameters

                string testPointRecordTyp = XmlHelper.GetTestPointRecordTypeFromTestParametersRecordType(testParamRecodTyp);
                // A null test point dictionary skips the record, but the record still becomes the
                // "previous" one for the next pass.
                Dictionary<string, XDocument> testPointRecords = XmlHelper.GetRecordDictionaryByType(testParamRecord.Value, testPointRecordTyp);
                if (testPointRecords == null)
                {
                    lastTestParamRecord = testParamRecord.Value;
                    continue;
                }
                foreach (KeyValuePair<string, XDocument> testPointRecord in testPointRecords)
                {
                    // add the test point to a ResultTable row
                    string rowLabel = GetRowLabelKey(testParamRecord.Value, testPointRecord.Value, rowLabelDictionary);
                    // Rows that come back null, such as the skipped -1900 mV point, are left out,
                    // so the list may end up empty.
                    NamedRow testParamAsResultRow = GetStdNineFocusTestPointAsResultRow(RowType, testParamRecord.Value, testPointRecord.Value, rowLabel, sensorType, lastTestParamRecord);
                    if (testParamAsResultRow != null)
                    {
                        retVal.Add(testParamAsResultRow);
                    }
                }
                lastTestParamRecord = testParamRecord.Value;
            }
            return retVal;
        }
        /// <summary>
        /// Picks the row label from the dictionary by test point record type. Temperature points
        /// look up their certified_value_in_resistance text, which must exactly equal a
        /// ToolBoxValues certified_value text; with no match they fall through to the NOTEXIST
        /// label, e.g. the temperature label followed by " -". mV points choose the high-impedance
        /// or default label; all other types use DEFAULT if present, else NOTEXIST.
        /// </summary>
        private static string GetRowLabelKey(XDocument testParamRecord, XDocument testPointRecord, Dictionary<string, string> rowLabelDictionary)
        {
            string xmlType = XmlHelper.GetTypeOfTheFirstRecord(testPointRecord);
            //special cases for ph and cond modul
            switch (xmlType)
            {
                case "LarsFunctionalTestTempTestPoint":
                { //get the converter type key -> the res value of the connected resistor
                    string resistanceVal = XmlHelper.GetFirstParamValue(testPointRecord, "certified_value_in_resistance");
                    if (rowLabelDictionary.ContainsKey(resistanceVal))
                    {
                        return rowLabelDictionary[resistanceVal];
                    }
                    else
                    {
                        break;
                    }
                }
                case "LarsFunctionalTestmVTestPoint":
                {//set the high impedance if nessry
                    string isHighImpedence = XmlHelper.GetFirstParamValue(testParamRecord, "is_high_impedence_point");
                    // The flag is read from the parameters record, not the test point, and is
                    // matched as text containing "true", not parsed as a bool.
                    if (isHighImpedence.Contains("true"))
                    {
                        return rowLabelDictionary[KEY_LABEL_HIGH_IMPEDANCE];
                    }
                    else
                    {
                        return rowLabelDictionary[KEY_LABEL_DEFAULT];
                    }
                }
                default:
                {
                    if (rowLabelDictionary.ContainsKey(KEY_LABEL_DEFAULT))
                    {
                        return rowLabelDictionary[KEY_LABEL_DEFAULT];
                    }
                    else
                    {
                        // Every record type handled by GetRowLabelDictionary adds NOTEXIST, so
                        // this lookup only fails when that method returned null for a missing
                        // record type.
                        return rowLabelDictionary[KEY_LABEL_NOT_EXIST];
                    }
                }

            }
            // Reached only through the break in the temperature case.
            return rowLabelDictionary[KEY_LABEL_NOT_EXIST];
        }

        //create the dictionary for the lables of the result table
        public const string KEY_LABEL_NOT_EXIST = "NOTEXIST";
        /// <summary>
        /// These keys name the fixed entries of the label dictionary: DEFAULT_LABLE and
        /// HIGH_IMPEDANCE are added only for some record types, while NOTEXIST is added for every
        /// type GetRowLabelDictionary accepts.
        /// </summary>
        public const string KEY_LABEL_DEFAULT = "DEFAULT_LABLE";
        public const string KEY_LABEL_HIGH_IMPEDANCE = "HIGH_IMPEDANCE";
        /// <summary>
        /// Returns null for a missing record or an empty record type, otherwise a new dictionary
        /// per call. The temperature branch adds NOTEXIST plus one entry per tool box resistor that
        /// has a certified value, and no DEFAULT entry; the other branches add fixed labels.
        /// </summary>
        protected static Dictionary<string, string> GetRowLabelDictionary(XDocument testRecord)
        {
            if (testRecord == null)
            {
                return null;
            }
            string testRecordType = XmlHelper.GetTypeOfTheFirstRecord(testRecord);
            if (String.IsNullOrEmpty(testRecordType))
            {
                return null;
            }
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            switch (testRecordType)
            {
                case "LarsTempFunctionalTestRecord":
                {

                    //get the int and ext label from the method id
                    string ctrlSheedId = XmlHelper.GetFirstParamValue(testRecord, "method_id");
                    string tempInputLabelBase;
                    // Four method IDs select the external or internal temperature label; any other
                    // ID, including a missing one, falls to default and gives the general
                    // temperature label.
                    switch (ctrlSheedId)
                    {
                        case "SpHAMMITcEXT":
                        case "SpHAMMTScEXT":
                            tempInputLabelBase = NineFocusConstants.PredefinedResultLabels_ExtTempInput;
                            break;
                        case "SpHAMMITcINT":
                        case "SpHAMMTScINT":
                            tempInputLabelBase = NineFocusConstants.PredefinedResultLabels_IntTempInput;
                            break;
                        default:
                            tempInputLabelBase = NineFocusConstants.PredefinedResultLabels_TempInput;
                            break;
                    }

                    // get all tool box resistors
                    Dictionary<string, XDocument> toolboxValuesRecords = XmlHelper.GetRecordDictionaryByType(testRecord, "ToolBoxValues");
                    // NOTEXIST is added first, because resistors with a null designation reuse its
                    // text.
                    retVal.Add(KEY_LABEL_NOT_EXIST, tempInputLabelBase + " -");
                    if (toolboxValuesRecords != null && toolboxValuesRecords.Count > 0)
                    {
                        foreach (KeyValuePair<string, XDocument> resistorRecord in toolboxValuesRecords)
                        {
                            string certifiedValue = XmlHelper.GetFirstParamValue(resistorRecord.Value, "certified_value");
                            if (string.IsNullOrEmpty(certifiedValue))
                            { //ignor because there is no certified value
                                continue;
                            }
                            // derive a lable from the temperature input label plus the resistor designation
                            string designationVal = XmlHelper.GetFirstParamValue(resistorRecord.Value, "resistor_designation");
                            // Example: designation "R1" gives the base label followed by " R1"; a
                            // null designation gives the base label followed by " -". The
                            // certified value is the key, so two resistors with the same certified
                            // value make Dictionary.Add throw ArgumentException.
                            if (designationVal == null)
                            {
                                designationVal = retVal[KEY_LABEL_NOT_EXIST];
                            }
                            else
                            {
                                designationVal = tempInputLabelBase + " " + designationVal;
                            }
                            retVal.Add(certifiedValue, designationVal);
                        }
                    }

                    return retVal;
                }
                case "LarsCondFunctionalTestRecord":
                {
                    // Conductivity records give every point the conductivity input label; NOTEXIST
                    // maps to "-".
                    retVal.Add(KEY_LABEL_DEFAULT, NineFocusConstants.PredefinedResultLabels_ConductivityInput);
                    retVal.Add(KEY_LABEL_NOT_EXIST, "-");
                    return retVal;
                }
                case "LarsFunctionalTestmVRecord":
                {
                    // mV records carry both the high-impedance and the pH mV input label, and
                    // GetRowLabelKey chooses between them per point.
                    retVal.Add(KEY_LABEL_HIGH_IMPEDANCE, NineFocusConstants.PredefinedResultLabels_PhMv_HIGH_IMPEDANCE);
                    retVal.Add(KEY_LABEL_DEFAULT, NineFocusConstants.PredefinedResultLabels_PhMv_Input);
                    retVal.Add(KEY_LABEL_NOT_EXIST, "");
                    return retVal;
                }
                default:
                {
                    // Record types not listed get empty labels, so their rows have no label text.
                    retVal.Add(KEY_LABEL_DEFAULT, "");
                    retVal.Add(KEY_LABEL_NOT_EXIST, "");
                    return retVal;
                }
            }
        }


        /// <summary>
        /// get the lable of the report table for the given xml stract
        /// </summary>
        /// <param name="xmlSensorResult">the xml that contains the test point results</param>
        /// <param name="channelNo">the ch (or -1 if there is no channle) of the sensor, the reportitem is representing</param>
        /// <param name="defaultTableLabel">the lable to use if there is no type in the xml (= module invalied)</param>
        protected static string GetSensorResultTableLabelFromXML(XDocument xmlSensorResult, int channelNo, string defaultTableLabel)
        {
            // get the result table header from the xml file
            string resultTableLabel = "";
            // Example: module_typ "X" and snr "7" give "X (SN: 7)", and with channel 2 "X (SN: 7)
            // [CH 2]", with SN and CH taken from NineFocusText. Without module_typ the default
            // label is used unchanged, with no serial part; a channel of -1 leaves out the channel
            // part.
            Dictionary<string, XDocument> sensorModulRecord = XmlHelper.GetRecordDictionaryByType(xmlSensorResult, "LarsModule");
            if (sensorModulRecord?.Count > 0)
            {
                resultTableLabel = XmlHelper.GetFirstParamValue(sensorModulRecord, "module_typ");
            }
            if (String.IsNullOrEmpty(resultTableLabel))
            {
                resultTableLabel = defaultTableLabel;
            }
            else
            {
                // add the serial number
                string serialNrVal = XmlHelper.GetFirstParamValue(sensorModulRecord, "snr");
                // A module type without a serial number still gets the serial part, showing "-".
                if (String.IsNullOrEmpty(serialNrVal))
                {
                    serialNrVal = "-";
                }
                resultTableLabel = resultTableLabel + " (" + NineFocusText.SN + ": " + serialNrVal + ")";
            }

            //add the channel number if exist
            if (channelNo >= 0)
            {
                resultTableLabel = resultTableLabel + " [" + NineFocusText.CH + " " + channelNo + "]";
            }
            return resultTableLabel;
        }
        /// <summary>
        /// Without barometer_serial_number the label is only the pressure sensor text; with it, "
        /// (SN: value)" is appended.
        /// </summary>
        private static string GetPressureSensorResultTableLabel(XDocument xmlSensorResult)
        {
            // get the result table header from the xml file
            string resultTableLabel = NineFocusText.PressureSensor;
            // add the serial number
            string serialNrVal = XmlHelper.GetFirstParamValue(xmlSensorResult, "barometer_serial_number");
            if (String.IsNullOrEmpty(serialNrVal))
            {
                return resultTableLabel;
            }

            return resultTableLabel + " (" + NineFocusText.SN + ": " + serialNrVal + ")";
        }
        #endregion

        #endregion

        #region Service certificates

        /// <summary>
        /// Collects the certificates first, then dispatches by tool type; a tool type with no table
        /// rules throws ArgumentOutOfRangeException after the collection pass has run. None and
        /// Unknown are already rejected inside GetAllToolCertificates.
        /// </summary>
        public static void AddAllCertificationToolsToSection(CertificationToolType toolType, TypeOfReport reportType,
            ICustomerReportItem parentItem, ref Section section)
        {
            // get all tool certificates
            Dictionary<string, XDocument> toolCertificates = GetAllToolCertificates(toolType, parentItem);
            // add the tabels to the section
            switch (toolType)
            {
                case CertificationToolType.CertifiedDigitalVoltmeter:
                    AddAllCertifiedDigitalVoltmeterTablesToSection(toolCertificates, reportType, ref section);
                    break;
                case CertificationToolType.MeterCalibrationKit:
                    AddAllMeterCalibrationKitTablesToSection(toolCertificates, reportType, ref section);
                    break;
                case CertificationToolType.SevenConductivityIsfetKit:
                    AddAllSevenConductivityIsfetKitTablesToSection(toolCertificates, reportType, ref section);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("toolType", "toolType is not supported");
            }
        }

        /// <summary>
        /// Walks every bin section under parentItem, in the order the reader returns them, and
        /// returns certificate XML keyed by each tool's data value; the result is empty when no
        /// tool of the requested type is found.
        /// </summary>
        private static Dictionary<string, XDocument> GetAllToolCertificates(CertificationToolType toolType, ICustomerReportItem parentItem)
        { //get all certification tools of type toolType
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem", "parentItem is null");
            }
            if (CertificationToolType.None == toolType || CertificationToolType.Unknown == toolType)
            {
                throw new ArgumentException("toolType is None or Unknown", "toolType");
            }

            Dictionary<string, XDocument> retVal = new Dictionary<string, XDocument>();

            BinSection currentSection = BinReportReader.GetFirstBinSelection(parentItem);
            while (currentSection != null)
            {// get all tool sha keys
                // Only ChecklistReportActivity sections are searched for tool items.
                if (currentSection.SectionType == BinSectionType.ChecklistReportActivity
                    || currentSection.SectionType == BinSectionType.ChecklistReportActivity
                    || currentSection.SectionType == BinSectionType.ChecklistReportActivity)
                {
                    // Tool items are children whose ID contains MethodResultToolType_ and whose
                    // value equals the enum member name; e.g. an item "MethodResultToolType_2"
                    // leads to the item "MethodResultToolDataSha_2" in the same section.
                    List<ICustomerReportItem> toolTypeItems = currentSection.getChildrenWhereIdContains("MethodResultToolType_");
                    foreach (ICustomerReportItem toolTypeItem in toolTypeItems)
                    {
                        if (toolTypeItem.getValue().Equals(toolType.ToString()))
                        {
                            string toolSha = toolTypeItem.getItemId();
                            toolSha = toolSha.Replace("MethodResultToolType_", "MethodResultToolDataSha_");
                            ICustomerReportItem toolItem = currentSection.getChildById(toolSha);
                            if (toolItem != null)
                            { //get the raw value -> like fj813i984982j4j
                                string toolShaCode = toolItem.getValue();

                                // That value is the dictionary key, so a tool used in several
                                // activities is kept once, from the first section where its
                                // certificate is found; the certificate section is searched under
                                // the current activity section using the same value.
                                if (!retVal.ContainsKey(toolShaCode))
                                { //the tool is not in the list, get it
                                    BinSection certToolSection = BinReportReader.GetNextBinSelectionWithIDContains(toolShaCode, currentSection);
                                    if (certToolSection != null)
                                    {
                                        XDocument certToolXDoc = BinSectionConverter.ConverterBinSectionToXDocument(certToolSection);
                                        if (certToolXDoc != null)
                                        {
                                            retVal.Add(toolShaCode, certToolXDoc);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Moves to the next section under parentItem; the walk ends when none is left.
                currentSection = BinReportReader.GetNextBinSelection(currentSection, parentItem);
            }
            return retVal;
        }
        /// <summary>
        /// A voltmeter gets only the info table, one per collected certificate.
        /// </summary>
        private static void AddAllCertifiedDigitalVoltmeterTablesToSection(Dictionary<string, XDocument> toolCertificates, TypeOfReport reportType, ref Section section)
        {
            if (toolCertificates == null || toolCertificates.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<string, XDocument> toolCert in toolCertificates)
            { //create a CertificateInfoTable
                AddCertificateInfoTableToSection(toolCert.Value, reportType,
                    NineFocusText.CertifiedDigitalVoltmeter, ref section);
            }
        }

        /// <summary>
        /// Each calibration kit gets an info table followed by its values table, with values above
        /// 500 converted.
        /// </summary>
        private static void AddAllMeterCalibrationKitTablesToSection(Dictionary<string, XDocument> toolCertificates,
            TypeOfReport reportType, ref Section section)
        {
            if (toolCertificates == null || toolCertificates.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<string, XDocument> toolCert in toolCertificates)
            { //create a CertificateInfoTable
                AddCertificateInfoTableToSection(toolCert.Value, reportType,
                    NineFocusText.MeterCalibrationKit, ref section); // create a ServiceValuesTable
                AddCertificateDataTableToSection(toolCert.Value, reportType, ref section, true);
            }
        }
        /// <summary>
        /// Same as the calibration kit, but the values keep their stored unit.
        /// </summary>
        private static void AddAllSevenConductivityIsfetKitTablesToSection(Dictionary<string, XDocument> toolCertificates, TypeOfReport reportType, ref Section section)
        {
            if (toolCertificates == null || toolCertificates.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<string, XDocument> toolCert in toolCertificates)
            { // create a CertificateInfoTable
                AddCertificateInfoTableToSection(toolCert.Value, reportType,
                    NineFocusText.SevenConductivityIsfetKit, ref section); // create a ServiceValuesTable
                AddCertificateDataTableToSection(toolCert.Value, reportType, ref section, false);
            }
        }

        /// <summary>
        /// add a table with general certified tool information
        /// </summary>
        /// <param name="certXDoc">the xml that contains the certification tool information</param>
        /// <param name="reportType">the type of the report </param>
        /// <param name="tableTitle">the title of the table</param>
        /// <param name="section">the report section the info table shoul be added to</param>
        private static void AddCertificateInfoTableToSection(XDocument certXDoc, TypeOfReport reportType,
            string tableTitle, ref Section section)
        {
            // TypeOfReport.None suppresses the table; every other report type builds it.
            if (reportType == TypeOfReport.None)
            { // we make no table
                return;
            }

            ////Serial Number
            string serialNumberVal = XmlHelper.GetFirstParamValue(certXDoc, "serial_id");
            ////Manufacturer
            string manufacturerVal = XmlHelper.GetFirstParamValue(certXDoc, "manufacturer");
            ////Certificate Number
            string certificateIDVal = XmlHelper.GetFirstParamValue(certXDoc, "certificate_id");
            ////Type
            string articleIDVal = XmlHelper.GetFirstParamValue(certXDoc, "article_id");
            ////Date of certification                                                     
            string dateOfCertificateVal = XmlHelper.GetFirstParamValue(certXDoc, "certificate_date");
            // certificate_date must be text DateTime.Parse accepts in the current culture; null or
            // unparseable text throws out of AddAllCertificationToolsToSection. The output uses
            // the yyyy-MM-dd pattern.
            DateTime tempDate = DateTime.Parse(dateOfCertificateVal);
            dateOfCertificateVal = tempDate.ToString("yyyy-MM-dd");



            // The title appends serial_id after the SN label; the two rows pair labels with
            // values: manufacturer with certificate number, and type (article_id) with
            // certification date.
            string title = tableTitle + " (" + NineFocusText.SN + ": " + serialNumberVal + ")";
            ICustomerReportItem infoTable = NamedTableCreator.NamedTable(NamedTableType.FourColumnTable, title, "", "", "", "", "", "");
            ICustomerReportItem tableRow1 = NamedRowCreator.NamedRow(NamedRowType.FourColumnRow, "", "", NineFocusText.Manufacturer + ":", manufacturerVal, NineFocusText.CertificationNumber + ":", certificateIDVal, "");
            ICustomerReportItem tableRow2 = NamedRowCreator.NamedRow(NamedRowType.FourColumnRow, "", "", NineFocusText.Type + ":", articleIDVal, NineFocusText.DateOfCertification + ":", dateOfCertificateVal, "");

            infoTable.addChild(ref tableRow1);
            infoTable.addChild(ref tableRow2);
            section.addChild(ref infoTable);
        }

        /// <summary>
        /// add a result table with all service values
        /// </summary>
        /// <param name="certXDoc">the xml that contains the certification tool information</param>
        /// <param name="reportType">the type of the report </param>
        /// <param name="section">the report section the table should be added to</param>
        /// <param name="convertUnit">if this parameter is true all resitor values will be converted into kOhm, if the value is higher than 500 ohm</param>
        private static void AddCertificateDataTableToSection(XDocument certXDoc, TypeOfReport reportType, ref Section section, bool convertUnit = false)
        {
            // Same TypeOfReport.None rule as the info table.
            if (reportType == TypeOfReport.None)
            { // we make no table
                return;
            }

            ICustomerReportItem certificateDataTable = NamedTableCreator.NamedTable(NamedTableType.ThreeColumnTable, "", "", NineFocusText.Designation, NineFocusText.NominalValue, NineFocusText.CertifiedValue, "", "");

            // One row per ServiceValuesRecord in the certificate XML.
            List<XDocument> serviceValueRecords = XmlHelper.GetRecordsByType(certXDoc, "ServiceValuesRecord");
            foreach (XDocument serviceValueRecord in serviceValueRecords)
            {// derive the tablerows
                string designationVal = XmlHelper.GetFirstParamValue(serviceValueRecord, "resistor_designation");
                if (string.IsNullOrEmpty(designationVal))
                {
                    designationVal = "-";
                }
                string nominalValueVal = XmlHelper.GetFirstParamValue(serviceValueRecord, "nominal_value");
                if (string.IsNullOrEmpty(nominalValueVal))
                {
                    nominalValueVal = "-";
                }
                string certifiedValueVal = XmlHelper.GetFirstParamValue(serviceValueRecord, "certified_value");
                if (string.IsNullOrEmpty(certifiedValueVal))
                {
                    certifiedValueVal = "-";
                }
                string unitVal = XmlHelper.GetFirstParamValue(serviceValueRecord, "unit");
                // A missing unit parameter gives an empty unit text; otherwise the parameter's
                // type decides below how the unit is shown.
                if (unitVal == null)
                {
                    unitVal = "";
                }
                else
                {
                    // An "enum" type with a subtype is replaced by that subtype; only
                    // EServiceResistorUnit is converted to unit text, any other type shows "?",
                    // and a parameter without type keeps its raw unit text.
                    string unitType = XmlHelper.GetTypeOfFirstParam(serviceValueRecord, "unit");
                    if (unitType != null)
                    {
                        if (unitType.Equals("enum"))
                        {
                            string unitSubType = XmlHelper.GetSubtypeOfFirstParam(serviceValueRecord, "unit");
                            if (unitSubType != null)
                            {
                                unitType = unitSubType;
                            }
                        }
                        if (unitType.Equals("EServiceResistorUnit"))
                        {
                            unitVal = XmlHelper.GetEServiceResistorUnitStringFromIntegerString(unitVal);
                        }
                        else
                        {
                            unitVal = "?";
                        }
                    }
                }

                // Conversion applies when both numbers parse (invariant culture) and the certified
                // value is above 500: nominal 1000 and certified 1000.4 become "1.000000" and
                // "1.000400", and the unit text goes through ConvertEServiceResistorUnitString
                // with factor 0.001. Only the certified value is compared with 500, and "-"
                // placeholders never parse, so such rows stay unconverted.
                if (convertUnit)
                {
                    if (double.TryParse(nominalValueVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double nominalValueDbl)
                        && double.TryParse(certifiedValueVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double certifiedValueDbl))
                    {
                        if (certifiedValueDbl > 500)
                        {
                            nominalValueDbl /= 1000;
                            certifiedValueDbl /= 1000;
                            nominalValueVal = nominalValueDbl.ToString("F6", CultureInfo.InvariantCulture);
                            certifiedValueVal = certifiedValueDbl.ToString("F6", CultureInfo.InvariantCulture);
                            unitVal = XmlHelper.ConvertEServiceResistorUnitString(unitVal, 0.001);
                        }
                    }
                }


                // The same unit is appended to both values, so missing values read "- " plus the
                // unit text.
                nominalValueVal = nominalValueVal + " " + unitVal;
                certifiedValueVal = certifiedValueVal + " " + unitVal;

                ICustomerReportItem tableRow = NamedRowCreator.NamedRow(NamedRowType.ThreeColumnRow, "", "", designationVal, nominalValueVal, certifiedValueVal, "", "");
                certificateDataTable.addChild(ref tableRow);
            }

            if (certificateDataTable.hasChildren())
            { // a table can only be added if it has children
                section.addChild(ref certificateDataTable);
            }
        }

        /// <summary>
        /// Builds one sensor result table for each listed export file, loaded from a fixed
        /// subfolder of the user's application data folder; XDocument.Load throws if a file is
        /// absent. ModuleType.None makes every tolerance "-", and the tables are added to parent
        /// only when it is given.
        /// </summary>
        public static void TABLE_CONVERTER_TEST(ICustomerReportItem parent = null)
        {
            string[] resultXmlNames = new[]
            {
                "export_Cond_ADB_NTC_FunctionTest.xml", "export_Cond_ADB_Resistance_FunctionTest.xml",
                "export_Cond_AMM_EXT_NTC_FunctionTest.xml", "export_Cond_AMM_INT_NTC_FunctionTest.xml",
                "export_Cond_AMM_Resistance_FunctionTest.xml", "export_pH_ADB_mv_FunctionTest.xml",
                "export_ph_ADB_NTC_FunctionTest.xml", "export_pH_AMM_mv_FunctionTest.xml",
                "export_ph_AMM_NTC_FunctionTest.xml", "export_ph_AMM_PT_FunctionTest.xml"
            };

            foreach (string resultXmlName in resultXmlNames)
            {

                XDocument xmlSensorResult = XDocument.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExampleVendor\\LARS III\\Export\\Temp", resultXmlName));
                // "- / -" is the title only when the XML has no module_typ in a LarsModule record.
                string defaultTableLabel = GetSensorResultTableLabelFromXML(xmlSensorResult, -1, "- / -");
                NamedTable resultTable = GetStdSensorResultTable(NamedTableType.LabeledFourColumnsTable, defaultTableLabel);

                //get the modul type
                ModuleType moduleType = ModuleType.None;

                List<NamedRow> resultRows = GetAllTestPointsFromSensorResultAsResultRows(NamedRowType.LabeledFourColumnsRow, xmlSensorResult, moduleType);
                foreach (NamedRow resultRow in resultRows)
                {
                    ICustomerReportItem tableItem = resultRow;
                    resultTable.addChild(ref tableItem);
                }
                if (parent != null)
                {
                    ICustomerReportItem tableItem = resultTable;
                    parent.addChild(ref tableItem);
                }
            }
        }

        #endregion Service certificates
    }
    // ReSharper restore InconsistentNaming
}
