using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Report.CreateCertificate;
using Text = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Text;

namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport
{
    /// <summary>
    /// Builds the certificate of a device from the sections its workflow wrote into the customer
    /// report. The main content holds the as-found part, then, after a ControlStart control, the
    /// as-left part; a test section has the name of its test (a value of <see cref="TestTypeEnum"/>)
    /// as id and its result as value. The certificate holds the title, the procedure, the device
    /// information, the test sections, the summary, the section before the remarks, the remarks
    /// and the signature; the device class decides the sections and the XML generator.
    /// </summary>
    public abstract class CertificateBaseReport : ICertificateReport
    {
        protected CertificateBaseReport(ICustomerReport customerReport)
        {
            if (customerReport == null)
            {
                throw new ArgumentNullException(nameof(customerReport));
            }

            ContentItem = GetMainContent(customerReport);
        }

        #region Template members

        /// <summary>
        /// The main content of the customer report; null when the report has none.
        /// </summary>
        protected ICustomerReportItem ContentItem { get; }

        protected abstract string FrontPageTitle { get; }

        protected abstract string ProcedureText { get; }

        protected virtual bool HasSummarySection => true;

        protected virtual bool AddSignature => false;

        protected virtual bool AddDeviceInformationSection => false;

        protected virtual string SignatureFile => string.Empty;

        protected virtual Device DeviceInformation => null;

        /// <summary>
        /// The enum whose values name the test sections; null for a report without test sections.
        /// </summary>
        protected virtual Type TestTypeEnum => null;

        /// <summary>
        /// The test sections of the certificate, built from the content and, per test, the index of
        /// its last as-found and as-left section (-1 when the test has none).
        /// </summary>
        protected abstract List<Section> GetMergedAsFoundAsLeftSections(ICustomerReportItem content, Dictionary<object, int> lastAsFoundIndex, Dictionary<object, int> lastAsLeftIndex);

        /// <summary>
        /// The device section placed before the remarks; startIndexOfSection is the index of the
        /// content where the as-left part starts.
        /// </summary>
        protected abstract Section CreateSectionBeforeRemarks(int startIndexOfSection);

        protected abstract XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport);

        protected virtual ICustomerReportItem CreateTitleSection(string frontPageTitle)
        {
            return new Section("ReportTitle", frontPageTitle);
        }

        protected virtual Section CreateProcedureSection()
        {
            var procedureSection = new Section("Procedure", WorkflowBaseText.Procedure);
            ICustomerReportItem procedureText = new Text("ProcedureText", string.Empty, ProcedureText);
            procedureSection.addChild(ref procedureText);
            return procedureSection;
        }

        /// <summary>
        /// One row per test that passed or failed in either part: its as-found and its as-left result.
        /// </summary>
        protected virtual Section CreateSummarySection(Dictionary<object, ExecutorResult> asFoundResults, Dictionary<object, ExecutorResult> asLeftResults)
        {
            var summarySection = new Section("Summary", WorkflowBaseText.Summary);
            var table = TableBuilder.createTable("Summary", string.Empty, PRIRONOR.Lars3.Properties.Text.AsFound, PRIRONOR.Lars3.Properties.Text.AsLeft);
            foreach (var asFoundResult in asFoundResults)
            {
                var asLeftResult = asLeftResults[asFoundResult.Key];
                if (IsTested(asFoundResult.Value) || IsTested(asLeftResult))
                {
                    TableBuilder.addDataRowToTable(table, asFoundResult.Key.ToString(), asFoundResult.Key.ToString(),
                        GetResultText(asFoundResult.Value), GetResultText(asLeftResult));
                }
            }
            summarySection.addChild(ref table);
            return summarySection;
        }

        #endregion

        /// <summary>
        /// Builds the certificate and writes it into the file.
        /// </summary>
        public void GenerateReport(string filename)
        {
            ICustomerReport report = new CustomerReport();
            report.addItemToFrontPage(CreateTitleSection(FrontPageTitle));
            report.addItemToFrontPage(CreateProcedureSection());
            if (AddDeviceInformationSection && DeviceInformation != null)
            {
                report.addItemToFrontPage(CreateDeviceInformationSection(DeviceInformation));
            }

            foreach (var section in GetMergedAsFoundAsLeftSections(ContentItem, GetLastSectionIndices(CertificateWorkflowSection.AsFound), GetLastSectionIndices(CertificateWorkflowSection.AsLeft)))
            {
                report.addItemToMainContent(section);
            }
            if (HasSummarySection)
            {
                report.addItemToMainContent(CreateSummarySection(GetResults(CertificateWorkflowSection.AsFound), GetResults(CertificateWorkflowSection.AsLeft)));
            }

            int start, end;
            GetContentRange(CertificateWorkflowSection.AsLeft, out start, out end);
            report.addItemToMainContent(CreateSectionBeforeRemarks(start));
            report.addItemToMainContent(CreateRemarksSection());

            if (AddSignature)
            {
                ICustomerReportItem signatureSection = new Section("Signature", string.Empty);
                ICustomerReportItem signature = new Signature_Standard(SignatureFile);
                signatureSection.addChild(ref signature);
                report.addItemToLastPage(signatureSection);
            }

            var generator = GetXmlGenerator(filename, report);
            generator.AssignDefaultSerializers();
            generator.generateReport();
        }

        #region Content access

        /// <summary>
        /// Per test, its last section of the given part; null for a test without one.
        /// </summary>
        protected Dictionary<object, Section> GetSections(CertificateWorkflowSection workflowSection)
        {
            var sections = new Dictionary<object, Section>();
            foreach (var index in GetLastSectionIndices(workflowSection))
            {
                sections.Add(index.Key, index.Value < 0 ? null : ContentItem.getChild(index.Value) as Section);
            }
            return sections;
        }

        /// <summary>
        /// Per test, the result of its last as-found section (NoInfo for a test without one).
        /// </summary>
        public Dictionary<object, ExecutorResult> GetAsFoundResults()
        {
            return GetResults(CertificateWorkflowSection.AsFound);
        }

        /// <summary>
        /// The next step chosen after the as-found tests: the last workflow control of the as-found
        /// part; None when there is none.
        /// </summary>
        public TypeOfWorkflowControl GetWorkflowControl()
        {
            return ToWorkflowControl(GetWorkflowControlDetails());
        }

        public ICustomerReportItem GetWorkflowControlDetails()
        {
            int start, end;
            GetContentRange(CertificateWorkflowSection.AsFound, out start, out end);
            return GetLastItem(TypeOfControl.WorkflowControl.ToString(), start, end);
        }

        /// <summary>
        /// The last workflow control of the whole report; None when there is none.
        /// </summary>
        public TypeOfWorkflowControl GetLastWorkflowControl()
        {
            return ToWorkflowControl(GetLastWorkflowControlDetails());
        }

        public ICustomerReportItem GetLastWorkflowControlDetails()
        {
            return GetLastItem(TypeOfControl.WorkflowControl.ToString(), 0, ContentCount);
        }

        /// <summary>
        /// The index of the last control of the given type in the content, or -1.
        /// </summary>
        protected virtual int GetControlIndex(TypeOfControl typeOfControl)
        {
            for (var index = ContentCount - 1; index >= 0; index--)
            {
                if (ContentItem.getChild(index).getItemId() == typeOfControl.ToString())
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Skips the as-found information and the control that starts the as-left part: the index
        /// after the last ControlStart from currentIndex on, else currentIndex.
        /// </summary>
        protected virtual int GetAsLeftStartingIndex(int currentIndex)
        {
            var startingIndex = currentIndex;
            for (var index = currentIndex; index < ContentCount; index++)
            {
                if (ContentItem.getChild(index).getItemId() == TypeOfControl.ControlStart.ToString())
                {
                    startingIndex = index + 1;
                }
            }
            return startingIndex;
        }

        #endregion

        #region Helpers

        private int ContentCount => ContentItem?.getNoOfChildren() ?? 0;

        /// <summary>
        /// The as-found part runs from the start; the as-left part only exists after a ControlStart
        /// control (right after it when the control marks dynamic content). A part ends before the
        /// next ControlStart or dynamic content marker.
        /// </summary>
        private void GetContentRange(CertificateWorkflowSection workflowSection, out int start, out int end)
        {
            start = 0;
            if (workflowSection == CertificateWorkflowSection.AsLeft)
            {
                var controlIndex = GetControlIndex(TypeOfControl.ControlStart);
                if (controlIndex < 0)
                {
                    start = ContentCount;
                }
                else if (ContentItem.getChild(controlIndex).getTitle() == TypeOfDataControl.DynamicContent.ToString())
                {
                    start = controlIndex + 1;
                }
                start = GetAsLeftStartingIndex(start);
            }

            end = start;
            while (end < ContentCount &&
                   ContentItem.getChild(end).getItemId() != TypeOfControl.ControlStart.ToString() &&
                   ContentItem.getChild(end).getTitle() != TypeOfDataControl.DynamicContent.ToString())
            {
                end++;
            }
        }

        private Dictionary<object, int> GetLastSectionIndices(CertificateWorkflowSection workflowSection)
        {
            var indices = new Dictionary<object, int>();
            if (TestTypeEnum == null)
            {
                return indices;
            }

            int start, end;
            GetContentRange(workflowSection, out start, out end);
            foreach (var test in Enum.GetValues(TestTypeEnum))
            {
                var lastIndex = -1;
                for (var index = start; index < end; index++)
                {
                    if (ContentItem.getChild(index).getItemId() == test.ToString())
                    {
                        lastIndex = index;
                    }
                }
                indices.Add(test, lastIndex);
            }
            return indices;
        }

        private Dictionary<object, ExecutorResult> GetResults(CertificateWorkflowSection workflowSection)
        {
            var results = new Dictionary<object, ExecutorResult>();
            foreach (var section in GetSections(workflowSection))
            {
                ExecutorResult result;
                results.Add(section.Key, section.Value != null && Enum.TryParse(section.Value.getValue(), out result) ? result : ExecutorResult.NoInfo);
            }
            return results;
        }

        private ICustomerReportItem GetLastItem(string itemId, int start, int end)
        {
            for (var index = end - 1; index >= start; index--)
            {
                if (ContentItem.getChild(index).getItemId() == itemId)
                {
                    return ContentItem.getChild(index);
                }
            }
            return null;
        }

        /// <summary>
        /// The remarks the technician entered when creating the certificate (the last certificate
        /// data section).
        /// </summary>
        private Section CreateRemarksSection()
        {
            var remarks = WorkflowBaseText.NAbig;
            var certificateData = GetLastItem("CertificateData", 0, ContentCount);
            var remarksItem = certificateData?.getChildById(AdditionalCertificateData.Remarks.ToString());
            if (remarksItem != null && !string.IsNullOrEmpty(remarksItem.getValue()))
            {
                remarks = remarksItem.getValue();
            }

            var remarksSection = new Section("Remarks", WorkflowBaseText.RemarksTitle);
            var table = TableBuilder.createTable("Remarks", string.Empty, WorkflowBaseText.RemarksTitle);
            TableBuilder.addDataRowToTable(table, "Remarks", string.Empty, remarks);
            remarksSection.addChild(ref table);
            return remarksSection;
        }

        private static Section CreateDeviceInformationSection(Device device)
        {
            var section = new Section("DeviceInformation", string.Empty);
            foreach (var entry in new[]
            {
                new KeyValuePair<string, string>(nameof(Device.ModelName), device.ModelName),
                new KeyValuePair<string, string>(nameof(Device.ModelType), device.ModelType),
                new KeyValuePair<string, string>(nameof(Device.SerialNumber), device.SerialNumber),
                new KeyValuePair<string, string>(nameof(Device.Manufacturer), device.Manufacturer),
                new KeyValuePair<string, string>(nameof(Device.CustomerId), device.CustomerId),
                new KeyValuePair<string, string>(nameof(Device.Building), device.Building)
            })
            {
                ICustomerReportItem item = new Text(entry.Key, string.Empty, entry.Value ?? string.Empty);
                section.addChild(ref item);
            }
            return section;
        }

        private static ICustomerReportItem GetMainContent(ICustomerReport customerReport)
        {
            for (var index = 0; index < customerReport.getNoOfChildren(); index++)
            {
                if (customerReport.getChild(index).getClassName() == "MainContent")
                {
                    return customerReport.getChild(index);
                }
            }
            return null;
        }

        private static TypeOfWorkflowControl ToWorkflowControl(ICustomerReportItem control)
        {
            TypeOfWorkflowControl workflowControl;
            return control != null && Enum.TryParse(control.getTitle(), out workflowControl) ? workflowControl : TypeOfWorkflowControl.None;
        }

        private static bool IsTested(ExecutorResult result)
        {
            return result == ExecutorResult.Passed || result == ExecutorResult.Failed;
        }

        private static string GetResultText(ExecutorResult result)
        {
            return IsTested(result) ? result.GetKey().Translate() : WorkflowBaseText.NAbig;
        }

        #endregion
    }
}
