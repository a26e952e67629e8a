/*
 * Static helpers that build a customer report item by item: front-page sections (title, procedure
 * with optional testing dates, signature), main-content sections made from bin sections found
 * under a parent item, a summary table, remarks, a page break and a closing section. Bin sections
 * are located through BinReportReader, turned into named tables or rows, wrapped in a Section and
 * appended to the report's front page or main content in the order the caller invokes these
 * methods. The class keeps no state of its own, so that call order alone sets the order of
 * sections in the output. Several methods throw on input they cannot lay out, but they append what
 * they have built first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRIt = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using CRIntf = PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using CRF = PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public class FinalReportHelper
    {
        #region Front Page
        /// <summary>
        /// Wraps the label in a section keyed "ReportTitle" and appends it to the front page; the
        /// third Section argument is the visible label, the fourth the key and the fifth the "not
        /// standard" flag, passed as a string.
        /// </summary>
        public static void addReportTitleSectionToFirstPage(TypeOfReport reportType, ref CRIntf.ICustomerReport finalReport, string inLabel)
        {
            var reportTitleSection = new CRIt.Section("", "", inLabel, "ReportTitle", "true");
            finalReport.addItemToFrontPage(reportTitleSection);
        }

        /// <summary>
        /// The procedure text always goes into a one-column table, while the two-column dates table
        /// is added only when at least one date is non-null. Dates are written exactly as given,
        /// with no parsing or formatting; for example, passing only a last date yields a dates
        /// table with the single row "TestingDate".
        /// </summary>
        public static void addProcedureSectionToFirstPage(TypeOfReport reportType, ref CRIntf.ICustomerReport finalReport, string inText, string lastServiceDateYYYYMMdd = null, string nextServiceDateYYYYMMdd = null)
        {
            var procedureSection = new CRIt.Section("", "", WorkflowBaseText.Procedure, "TitlePage", "true");
            CRIntf.ICustomerReportItem procedureNamedTable = CRIt.NamedTableCreator.NamedTable(CRIt.NamedTableType.OneColumnTable);
            CRIntf.ICustomerReportItem procedureNamedRow = CRIt.NamedRowCreator.NamedRow(CRIt.NamedRowType.OneColumnRow, "", "ProcedureText", inText);
            procedureNamedTable.addChild(ref procedureNamedRow);
            procedureSection.addChild(ref procedureNamedTable);

            // An empty string counts as a date here, so only null suppresses a row.
            if(lastServiceDateYYYYMMdd != null || nextServiceDateYYYYMMdd != null)
            {
                // testing Dates Table
                CRIntf.ICustomerReportItem testingDatesTable = CRIt.NamedTableCreator.NamedTable(CRIt.NamedTableType.TwoColumnTable, "", "TestingDates");
                if (lastServiceDateYYYYMMdd != null)
                {
                    // last testing Date Table
                    CRIntf.ICustomerReportItem lastTestingDateRow = CRIt.NamedRowCreator.NamedRow(CRIt.NamedRowType.TwoColumnRow, "", "TestingDate", WorkflowBaseText.TestingDate, lastServiceDateYYYYMMdd);
                    testingDatesTable.addChild(ref lastTestingDateRow);
                }
                if (nextServiceDateYYYYMMdd != null)
                {
                    // next testing Date Table
                    CRIntf.ICustomerReportItem nextTestingDateRow = CRIt.NamedRowCreator.NamedRow(CRIt.NamedRowType.TwoColumnRow, "", "NextTestingDate", WorkflowBaseText.NextTestingDate, nextServiceDateYYYYMMdd);
                    testingDatesTable.addChild(ref nextTestingDateRow);
                }
                procedureSection.addChild(ref testingDatesTable);
            }

            finalReport.addItemToFrontPage(procedureSection);
        }

        /// <summary>
        /// Only a Signature_Standard built from SignatureData is placed in an untitled section; no
        /// testing dates are written by this method.
        /// </summary>
        public static void addSectionWithSignatureAndTestingDatesToFirstPage(TypeOfReport reportType, ref CRIntf.ICustomerReport finalReport, string SignatureData)
        {
            CRIntf.ICustomerReportItem signatures = new CRIt.Section("", "", "", "", "true");
            CRIntf.ICustomerReportItem signature = new Signature_Standard(SignatureData);
            signatures.addChild(ref signature);
            finalReport.addItemToFrontPage(signatures);
        }
        #endregion

        #region Main Content

        #region Low Level

        /// <summary>
        /// Add a summary section to the main content. For each bin section id the result of the
        /// last matching bin section is shown ("-" if none is found).
        /// </summary>
        /// <see cref="T:NamedRowType"/>
        /// <see cref="T:NamedTableType"/>
        /// <param name="TableType"></param>
        /// <param name="parent"></param>
        /// <param name="finalReport"></param>
        /// <param name="SummaryTableLabels"></param>
        /// <param name="BinSelectionIdToGetResult"></param>
        public static void addSectionSummaryToMainPage(CRIt.NamedTableType TableType, ref CRIntf.ICustomerReportItem parent, ref CRIntf.ICustomerReport finalReport, List<string> SummaryTableLabels, List<string> BinSelectionIdToGetResult)
        {
            // The section is created before validation so that even the failure paths below append
            // an empty Summary section before throwing.
            CRIntf.ICustomerReportItem SummarySection = new Section("", "", WorkflowBaseText.Summary, "", null);
            if (null == parent || (SummaryTableLabels.Count != BinSelectionIdToGetResult.Count))
            {
                finalReport.addItemToMainContent(SummarySection);
                throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
            }
            else
            { 
                // The column count of the table type picks the layout below; with zero columns no
                // table is built and the Summary section is appended empty.
                int SumBinEntries = CRIt.NamedTableCreator.GetNoOfColumns(TableType);
                CRIt.NamedRowType NamedRowType = CRIt.NamedTableCreator.GetNamedRowType(TableType);
                
                List<string> SumLabels = new List<string>();
                if (0 < SumBinEntries)
                {
                    // Produces one result string per id, in the same order as the ids, so
                    // SumLabels lines up index by index with SummaryTableLabels.
                    foreach (string sumIDString in BinSelectionIdToGetResult)
                    {
                        BinSection firstFound = null;
                        BinSection nextFound = BinReportReader.GetNextBinSelectionWithID(sumIDString,parent);
                        // Each call starts after the previous match, so the loop ends with
                        // firstFound holding the last match; with matches A, B, C under parent,
                        // firstFound ends as C. An id with no match gives "-".
                        while (null != nextFound)
                        {
                            firstFound = nextFound;
                            nextFound = BinReportReader.GetNextBinSelectionWithID(sumIDString, parent, firstFound);
                        }
                        if (null != firstFound)
                        {
                            SumLabels.Add(firstFound.Result.ToString());
                        }
                        else
                        {
                            SumLabels.Add("-");
                        }
                    }
                    CRIntf.ICustomerReportItem SummaryTable = null;
                    // More labels than columns is only laid out for two-column tables: a header
                    // "Summary | Status" and one row per label pairing it with its result. Any
                    // other column count throws after the empty section is appended.
                    if (SumBinEntries < SummaryTableLabels.Count)
                    {
                        if (2 == SumBinEntries)
                        {
                            SummaryTable = CRIt.NamedTableCreator.NamedTable(TableType, "", "", WorkflowBaseText.Summary, WorkflowBaseText.Status);
                            for (int i = 0; i < SumLabels.Count; i++)
                            {
                                CRIntf.ICustomerReportItem SummaryEntry = CRIt.NamedRowCreator.NamedRow(NamedRowType, "", "",SummaryTableLabels[i], SumLabels[i]);
                                SummaryTable.addChild(ref SummaryEntry); 
                            }
                            // add a Table Entry with 2 Columns
                        }
                        else
                        {
                            finalReport.addItemToMainContent(SummarySection);
                            throw new Exception("unknown case, not implemented yet");
                        }
                    }
                    // Labels equal to columns gives a header made of the labels and a single row
                    // of results; for a three-column type with labels [x, y, z] and results [Pass,
                    // -, Fail], the table reads x | y | z over Pass | - | Fail.
                    if (SumBinEntries == SummaryTableLabels.Count)
                    {
                        SummaryTable = CRIt.NamedTableCreator.NamedTable(TableType, "", "", SummaryTableLabels);
                        CRIntf.ICustomerReportItem SummaryEntry = CRIt.NamedRowCreator.NamedRow(NamedRowType, "","", SumLabels);
                        SummaryTable.addChild(ref SummaryEntry);
                        // add a table Entry with 1-to-4 columns
                    }

                    // When there are fewer labels than columns neither branch runs, so the section
                    // is appended without a table.
                    if (null != SummaryTable)
                    {
                        SummarySection.addChild(ref SummaryTable);
                    }
                }
                finalReport.addItemToMainContent(SummarySection);
            }
        }

        #endregion
        #region Generic

        /// <summary>
        /// Converts the bin section into a named table of the given type, wraps it in a section and
        /// appends that to main content; the return value is true whenever the method completes.
        /// </summary>
        public static bool addSectionWithOneTableToMainContent(ref CRIntf.ICustomerReportItem BinParent, 
            ref CRIntf.ICustomerReport finalReport,
            string SectionLabel, string SectionKey, string SectionNotStandard,
            NamedTableType Table1Type, BinSection binSection1)

        {
            var section = new CRIt.Section("", "", SectionLabel, SectionKey, SectionNotStandard);
            {
                var datatable1 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection1, Table1Type);

                section.addChild(ref datatable1);

                finalReport.addItemToMainContent(section);
            }
            return true;
        }

        /// <summary>
        /// Same as the one-table form, with both tables placed in the section in argument order.
        /// </summary>
        public static bool addSectionWithTwoTablesToMainContent(ref CRIntf.ICustomerReportItem BinParent, 
            ref CRIntf.ICustomerReport finalReport,
            string SectionLabel, string SectionKey, string SectionNotStandard,
            NamedTableType Table1Type, BinSection binSection1,
            NamedTableType Table2Type, BinSection binSection2)
        {
            
            var section = new CRIt.Section("", "", SectionLabel, SectionKey, SectionNotStandard);
            {
                var datatable1 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection1, Table1Type);
                var datatable2 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection2, Table2Type);
                
                section.addChild(ref datatable1);
                section.addChild(ref datatable2);

                finalReport.addItemToMainContent(section);
            }
            return true;
        }

        /// <summary>
        /// Same as the two-table form, with three tables kept in argument order.
        /// </summary>
        public static bool addSectionWithTreeTablesToMainContent(ref CRIntf.ICustomerReportItem BinParent,
            ref CRIntf.ICustomerReport finalReport,
            string SectionLabel, string SectionKey, string SectionNotStandard,
            NamedTableType Table1Type, BinSection binSection1,
            NamedTableType Table2Type, BinSection binSection2,
            NamedTableType Table3Type, BinSection binSection3)
        {

            CRIt.Section section = new CRIt.Section("", "", SectionLabel, SectionKey, SectionNotStandard);
            {
                CRIntf.ICustomerReportItem datatable1 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection1, Table1Type);
                CRIntf.ICustomerReportItem datatable2 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection2, Table2Type);
                CRIntf.ICustomerReportItem datatable3 = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection3, Table3Type);

                section.addChild(ref datatable1);
                section.addChild(ref datatable2);
                section.addChild(ref datatable3);

                finalReport.addItemToMainContent(section);
            }
            return true;
        }

        public static bool addStdVisualChecksAndCleaningSectionToMainContent(ref CRIntf.ICustomerReportItem BinParent,
            ref CRIntf.ICustomerReport finalReport, string VisualCheckId, string CleaningId)
        {

            // Both lookups must find a section, since their results are used without a null check.
            // The column header values are overwritten in place with the localized
            // "Check"/"Result" labels before conversion.
            var visualCheckBinSection = BinReportReader.GetLastBinSelectionWithID(VisualCheckId, BinParent);
            visualCheckBinSection.ReplaceValue("TableColumnLabel_1", WorkflowBaseText.Check, CRIntf.EValueType.String);
            visualCheckBinSection.ReplaceValue("TableColumnLabel_2", WorkflowBaseText.Result, CRIntf.EValueType.String);

            // The visual-check section is passed as the starting item of the cleaning search.
            var cleaningBinSection = BinReportReader.GetLastBinSelectionWithID(CleaningId, BinParent, visualCheckBinSection);
            cleaningBinSection.ReplaceValue("TableColumnLabel_1", WorkflowBaseText.CleaningTask, CRIntf.EValueType.String);
            cleaningBinSection.ReplaceValue("TableColumnLabel_2", WorkflowBaseText.Result, CRIntf.EValueType.String);

            return addSectionWithTwoTablesToMainContent(ref BinParent,
                ref finalReport,
                WorkflowBaseText.VisualChecksAndCleaning, "", null,
                NamedTableType.TwoColumnTable, visualCheckBinSection,
                NamedTableType.TwoColumnTable, cleaningBinSection);

        }
        /// <summary>
        /// Main content is taken as the report's child at index 2. Among its direct children the
        /// last one that is a Section (subclasses included) receives a PageBreak as its final
        /// child; if none is found the report is left unchanged.
        /// </summary>
        public static void addPageBreakAtEndOfLastSectionInMainContent(ref CRIntf.ICustomerReport finalReport)
        {
            CRIntf.ICustomerReportItem mcSection = finalReport.getChild(0 + 2);

            CRIntf.ICustomerReportItem lastSection = null;
            for (int i = 0; i < mcSection.getNoOfChildren(); i++)
            {
                CRIntf.ICustomerReportItem scaninig = mcSection.getChild(i);
                if (scaninig is CRF.CustomerReportItems.Section)
                {
                    lastSection = scaninig;
                }
            }

            if (lastSection != null)
            {
                CRIntf.ICustomerReportItem pageBreak = new PageBreak();
                lastSection.addChild(ref pageBreak);
            }
        }

        #endregion
        #region Remarks

        public static void AddSectionRemarksToMainPage(ref CRIntf.ICustomerReportItem BinParent, ref CRIntf.ICustomerReport finalReport, string remarkBinSectionId = "")
        {
            // A remark is shown by default and is suppressed only when no matching bin section
            // exists or its HasRemark value says false.
            bool hasRemark = true;
            string remark = "";
            if (remarkBinSectionId.Equals(""))
            {
                // An empty id falls back to the prefix of the create-report activity's bin
                // sections.
                remarkBinSectionId = "IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity";
            }

            // Matches ids by prefix and keeps the last such section.
            BinSection remarkBinSection = BinReportReader.GetLastBinSelectionWithIDStartsWith(remarkBinSectionId, BinParent);

            if (remarkBinSection is BinSection)
            {
                string value_Text = "";
                if (remarkBinSection.GetValue("HasRemark", out value_Text, out _))
                {
                    // false.ToString() is "False" and the comparison is case-sensitive, so only
                    // exactly "False" hides the remark; a missing HasRemark key leaves it shown.
                    if (value_Text.Equals(false.ToString()))
                    {
                        hasRemark = false;
                    }
                }
                // A missing Remark value still yields a Remarks section, with an empty row.
                if (!remarkBinSection.GetValue("Remark", out remark, out _))
                {
                    remark = "";
                }
            }
            else
            {
                hasRemark = false;
            }

            if (hasRemark)
            {
                CRIntf.ICustomerReportItem section = new CRIt.Section("", "", WorkflowBaseText.RemarksTitle, "Remarks");
                CRIntf.ICustomerReportItem Table = CRIt.NamedTableCreator.OneColumnNoGridTable();
                CRIntf.ICustomerReportItem remarkText = CRIt.NamedRowCreator.OneColumnNoGridRow("", "", remark);
                Table.addChild(ref remarkText);
                section.addChild(ref Table);
                finalReport.addItemToMainContent(section);
            }
        }

        #endregion

        #region RemarkSection
        /// <summary>
        /// Walks every bin section under the given item from the first onward, collecting remarks
        /// grouped by label, then adds one table per remark to section. If reading a bin section
        /// throws, the exception is written to the console and the walk stops, but remarks gathered
        /// so far are still turned into tables.
        /// </summary>
        public static void AddAllWorkflowRemarksToSection(TypeOfReport reportType, CRIntf.ICustomerReportItem mainContentItemOfBinData, ref CRIt.Section section, bool useDefaultLabel = false, string defaultLabel = "Remarks")
        {
            BinSection binSection = BinReportReader.GetNextBinSelection(null, mainContentItemOfBinData);

            Dictionary<string, List<string>> RemarkLabelRemarkValueDict = new Dictionary<string, List<string>>();

            while (binSection != null)
            {
                #region Add Remark to RemarkLabelInsert-Dictionary
                try
                {
                    AddRemarkToRemarkDictionary(binSection, ref RemarkLabelRemarkValueDict, useDefaultLabel, defaultLabel);

                    // Go to next BinSelection
                    binSection = BinReportReader.GetNextBinSelection(binSection, mainContentItemOfBinData);
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc);
                    break;
                }
                #endregion
            }
            #region create Tables in Section

            // Create for every unique RemarkLabel a CustomeReportItemTable (2 or more)
            if (0 < RemarkLabelRemarkValueDict.Count)
            {
                // With no remarks collected, section is left untouched.
                CreateTaskRemarksTablesInSection(RemarkLabelRemarkValueDict, ref section);
            }
            #endregion
        }

        /// <summary>
        /// Safes the remark text and its remarkLabel into the matching Dictionary
        /// (RemarkLables are keys, and for each RemarkLabel unique value is a List of
        /// Remarks (==inserts))
        /// </summary>
        /// <param name="binSection"></param>
        /// <param name="useDefaultLabel"></param>
        /// <param name="defaultLabel"></param>
        private static void AddRemarkToRemarkDictionary(BinSection binSection, ref Dictionary<string, List<string>> remarkDictionary, bool useDefaultLabel, string defaultLabel)
        {
            // A null section adds nothing.
            if (null == binSection)
            {
                // error: no instance
                return; // failed
            }

            string value = "";
            bool valueRetreived = binSection.GetValue("Remark", out value, out _);

            // check if there is an remark in it at all
            if (string.IsNullOrEmpty(value))
            {
                valueRetreived = false;
            }

            // check if remark is avaible
            string text_value = "";
            // A present remark is dropped when HasRemark is exactly "False"; a missing HasRemark
            // key keeps it.
            if (valueRetreived && binSection.GetValue("HasRemark", out text_value, out _))
            {
                if (text_value.Equals(false.ToString()))
                {
                    valueRetreived = false;
                }
            }

            if (valueRetreived)
            {
                // 1.) Take remarkLabel from binSection
                string remarkLabel = "";
                bool remarkLabelRetreived = binSection.GetValue("RemarkLabel", out remarkLabel, out _);

                // The label falls back to defaultLabel when useDefaultLabel is set, otherwise to
                // the section's title, whenever RemarkLabel is missing or empty.
                if (!remarkLabelRetreived || string.IsNullOrEmpty(remarkLabel))
                {
                    if (useDefaultLabel)
                    {
                        remarkLabel = defaultLabel;
                    }
                    else
                    {
                        remarkLabel = binSection.getTitle();
                    }
                }

                // 2.) Add remark into Dicionary
                if (!remarkDictionary.ContainsKey(remarkLabel))
                {
                    remarkDictionary[remarkLabel] = new List<string>();
                }
                remarkDictionary[remarkLabel].Add(value);
            }
            return; // success
        }

        /// <summary>
        /// Create NamedTable-instances for each RemarkObject differnt from another
        /// </summary>
        /// <param name="RemarkLabelRemarkValueDict">
        ///             dictionary containing Labels and (maybe multiple) remarkTexts, that should be under that Label
        /// </param>
        /// <param name="section"> Section where all NamedTable-instances are added to!</param>
        private static void CreateTaskRemarksTablesInSection(Dictionary<string, List<string>> RemarkLabelRemarkValueDict, ref Section section)
        {
            // Each remark gets its own borderless one-column table: a row "Activity <label>:" (the
            // Activity text prefix, a space, the label and a colon) followed by a row with the
            // remark text. A label with two remarks therefore produces two tables, each repeating
            // the label row.
            foreach (var remarkLabel_Value in RemarkLabelRemarkValueDict)
            {
                string Label = remarkLabel_Value.Key;
                foreach (var remarkText in remarkLabel_Value.Value)
                {
                    // Create OneColumn Table
                    CRIntf.ICustomerReportItem RowTable = CRIt.NamedTableCreator.NamedTable(CRIt.NamedTableType.OneColumnNoGridTable);


                    // Create ONE NamedRowType = Label with text = remarkLabel
                    CRIntf.ICustomerReportItem remarkLabelRow = CRIt.NamedRowCreator.NamedRow(CRIt.NamedRowType.OneColumnNoGridRow, "", "", Text.Activity + ' ' + Label + ":");
                    CRIntf.ICustomerReportItem remarkText_item = CRIt.NamedRowCreator.NamedRow(CRIt.NamedRowType.OneColumnNoGridRow, "", "", remarkText);

                    RowTable.addChild(ref remarkLabelRow);
                    RowTable.addChild(ref remarkText_item);

                    // Add Table to MainSection
                    CRIntf.ICustomerReportItem tableToMainSection = RowTable;
                    section.addChild(ref tableToMainSection);
                }
            }
        }
        /// <summary>
        /// Returns false for a null section or label. Otherwise it replaces RemarkLabel, and when
        /// no existing value was replaced and createIfNotExist is set it adds the key and reports
        /// true; the ref parameter itself is never reassigned.
        /// </summary>
        public static bool UpdateRemarkLabel(ref BinSection activityBinSection, string newRemarkLabel, bool createIfNotExist = true)
        {
            if (activityBinSection == null || newRemarkLabel == null)
            {
                return false;
            }

            bool success = activityBinSection.ReplaceValue("RemarkLabel", newRemarkLabel, CRIntf.EValueType.String);

            if (!success && createIfNotExist)
            {
                activityBinSection.AddKeyValue("RemarkLabel", newRemarkLabel, CRIntf.EValueType.String);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Appends a section keyed "EndOfDocument"; it only ends the document if called after all
        /// other main-content additions.
        /// </summary>
        public static void AddEndOfDocument(CRIntf.ICustomerReport finalReport)
        { 
            Section end = new Section("", "", WorkflowBaseText.EndOfDocument, "EndOfDocument", "true");
            finalReport.addItemToMainContent(end);
        }
        #endregion
        #endregion
    }
}
