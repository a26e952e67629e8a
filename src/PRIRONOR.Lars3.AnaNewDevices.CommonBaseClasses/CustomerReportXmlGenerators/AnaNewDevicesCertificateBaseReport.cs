using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.CustomerReportXmlGenerators
{
    /// <summary>
    /// Base for device certificate reports. It adds the device name to the title and supplies
    /// signature and device information from values set through the update methods.
    /// </summary>
    public abstract class AnaNewDevicesCertificateBaseReport : CertificateBaseReport
    {
        #region Private Member Variables
        private string _signatureFile = string.Empty;

        /// <summary>
        /// Empty by default, which leaves the title as the front page title followed by a space.
        /// </summary>
        private readonly string _deviceName; // Unfortunately CWS has different title name depending on device, hence this variable.
        private Device _deviceInformation; // Unfortunately CWS does not use the signature the normal way. This variable is used to access the data.

        #endregion

        #region Public/Protected interface

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AnaNewDevicesCertificateBaseReport"/> class.
        /// </summary>
        /// <param name="customerReport"></param>
        /// <param name="deviceName"></param>
        public AnaNewDevicesCertificateBaseReport(ICustomerReport customerReport, string deviceName = "") : base(customerReport)
        {
            _deviceName = deviceName;
        }
        #endregion

        #region Methods
        #region ProfileSection and Title Section
        /// <summary>
        /// Creates the title section of the report.
        /// </summary>
        /// <param name="frontPageTitle">Title of the report.</param>
        /// <returns>Name of the device plus report title.</returns>
        protected override ICustomerReportItem CreateTitleSection(string frontPageTitle)
        {
            var titleSection = new Section("ReportTitle", frontPageTitle + " " + _deviceName);
            // The section is marked NotStandard so the report output can treat it apart from the
            // standard title.
            titleSection.addMetaData("NotStandard", "true");
            return titleSection;
        }
        #endregion
        #endregion

        #region Stuff related to config file names
        // Needed for renaming CWS builder xml file.

        /// <summary>
        /// Returns the result as found config file names.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAsFoundConfigFileNames()
        {
            return GetConfigFileNames(CertificateWorkflowSection.AsFound);
        }

        /// <summary>
        /// Returns the result as left config file names.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAsLeftConfigFileNames()
        {
            return GetConfigFileNames(CertificateWorkflowSection.AsLeft);
        }

        /// <summary>
        /// Get configuration file names of the given workflow section.
        /// </summary>
        /// <param name="workflowSection">A certificate workflow section enum.</param>
        /// <returns>A list of strings representing configuration file names.</returns>
        public List<string> GetConfigFileNames(CertificateWorkflowSection workflowSection)
        {
            var configFileNamesList = new List<string>();
            var resultSectionsDict = GetSections(workflowSection);
            foreach (var resultSection in resultSectionsDict)
            {
                if (resultSection.Value != null)
                {
                    // Except keeps only names not already in the list, so a name is added once. An
                    // empty name from a missing item is also kept just once.
                    configFileNamesList.AddRange(GetResultsConfigFileNameFromSection(resultSection.Value).Except(configFileNamesList));
                }
            }

            return configFileNamesList;
        }

        /// <summary>
        /// Helper function to get config files from a section.
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        protected List<string> GetResultsConfigFileNameFromSection(Section section)
        {
            // Always three entries. A missing item gives an empty string in its place.
            return new List<string> { GetResultsByItemIdFromSection("ConfigFileName1", section), GetResultsByItemIdFromSection("ConfigFileName2", section), GetResultsByItemIdFromSection("ConfigFileName3", section) };
        }
        #endregion

        #region Stuff related to XML section generation
        /// <summary>
        /// Helper function to get a value from a section.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        private string GetResultsByItemIdFromSection(string itemId, Section section)
        {
            // Returns an empty string when the section is null or has no child with this id. The
            // first matching child wins.
            string value = string.Empty;
            if (section != null)
            {
                for (var childIndex = 0; childIndex < section.getNoOfChildren(); childIndex++)
                {
                    if (section.getChild(childIndex).getItemId() == itemId)
                    {
                        value = section.getChild(childIndex).getValue();
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the result file name from a section.
        /// </summary>
        /// <param name="section">A section.</param>
        /// <returns>The result file name.</returns>
        protected string GetResultsFileNameFromSection(Section section)
        {
            return GetResultsByItemIdFromSection("ResultFileName", section);
        }

        /// <summary>
        /// Gets a list of file names from a section.
        /// </summary>
        /// <param name="section">A section.</param>
        /// <returns>A list of string representing chart file names.</returns>
        protected List<string> GetChartListFileNamesFromSection(Section section)
        {
            var chartFileNameList = new List<string>();
            if (section != null)
            {
                for (var childIndex = 0; childIndex < section.getNoOfChildren(); childIndex++)
                {
                    // Matches every child whose id begins with the prefix, keeping the order of
                    // the children.
                    if (section.getChild(childIndex).getItemId().StartsWith("ResultChartFileName"))
                    {
                        chartFileNameList.Add(section.getChild(childIndex).getValue());
                    }
                }
            }

            return chartFileNameList;
        }

        /// <summary>
        /// Gets a section based on the section's item id.
        /// </summary>
        /// <param name="itemId">Item id of the section.</param>
        /// <param name="workflowSection">The certificate workflow section to search the section in.</param>
        /// <returns>A section.</returns>
        protected Section GetSectionUsingItemId(string itemId, CertificateWorkflowSection workflowSection)
        {

            // Searches one block of the content, from a start index up to the next control start
            // or dynamic content marker, and returns the last match in that block.
            if (ContentItem != null)
            {
                int i = 0;

                if (workflowSection == CertificateWorkflowSection.AsFound)
                {
                    // Even indices indicate as found, always pass dynamic content.
                    i = 0; // To be sure to find only the information after the last as found test
                }
                else if (workflowSection == CertificateWorkflowSection.AsLeft)
                {
                    // A negative index means there is no control start.
                    int controlIndex = GetControlIndex(TypeOfControl.ControlStart);
                    if (controlIndex < 0)
                    {
                        // User has decided not to do any "as left" tests.
                        i = ContentItem.getNoOfChildren();
                    }
                    else if (ContentItem.getChild(controlIndex).getTitle() == TypeOfDataControl.DynamicContent.ToString())
                    {
                        // User has selected to do static tests or set points checking after last dynamic part test control, start index is right after the AsFound Control, we must always leave the possibility to remove the control.
                        i = controlIndex + 1;
                    }
                    // Uneven indices indicate as left, test results are already moved to fields. Skip "as found" information and the control.
                    i = GetAsLeftStartingIndex(i);
                }
                // Search for the last found index (in order to find the latest part of the certificate).
                var j = ContentItem.getNoOfChildren();
                // The loop stops at the first child that is a control start or a dynamic content
                // marker, so later blocks are never searched.
                int ii = i;
                var index = -1;
                while (ii < j && ContentItem.getChild(ii).getItemId() != TypeOfControl.ControlStart.ToString() && ContentItem.getChild(ii).getTitle() != TypeOfDataControl.DynamicContent.ToString())
                {
                    if (ContentItem.getChild(ii).getItemId() == itemId)
                    {
                        // Not stopped on a match, so the last matching child in the block is the
                        // one kept.
                        index = ii;
                    }

                    ii++;
                }

                // Return the found index
                if (index > -1)
                {
                    // The cast assumes the matching child is a Section.
                    return (Section)ContentItem.getChild(index);
                }
            }

            // When nothing is found, an empty Section is returned instead of null, so callers can
            // read it without a null check.
            return new Section("", "");
        }

        /// <summary>
        /// Creates a procedure section.
        /// </summary>
        /// <returns>The procedure section.</returns>
        protected override Section CreateProcedureSection()
        {
            var procedureSection = base.CreateProcedureSection();
            procedureSection.addMetaData("NotStandard", "true");
            return procedureSection;
        }

        /// <summary>
        /// Gets a section based on the section's item id without regard to where it is in the content.
        /// </summary>
        /// <param name="itemId">The item id of the section.</param>
        /// <returns>A section.</returns>
        protected virtual Section GetSectionUsingItemId(string itemId)
        {
            if (ContentItem != null)
            {
                var noOfChildren = ContentItem.getNoOfChildren();
                var index = -1;
                // Searches all children and keeps the last match, so the newest section with this
                // id is returned.
                for (var childIndex = 0; childIndex < noOfChildren; childIndex++)
                {
                    if (ContentItem.getChild(childIndex).getItemId() == itemId)
                    {
                        index = childIndex;
                    }
                }

                // Return the found index
                if (index > -1)
                {
                    return (Section)ContentItem.getChild(index);
                }
            }

            return new Section("", "");
        }

        /// <summary>
        /// Gets the next service date information section.
        /// </summary>
        /// <returns>A section with the next service date information.</returns>
        public ICustomerReportItem GetNextServiceDateSection()
        {
            return GetSectionUsingItemId("NextServiceDate");
        }
        #endregion
        /// <summary>
        /// Must be set before the report is built. Otherwise SignatureFile stays empty.
        /// </summary>
        public void UpdateSignatureFile(string signatureFile)
        {
            _signatureFile = signatureFile;
        }

        /// <summary>
        /// Until this is set, DeviceInformation is null.
        /// </summary>
        public void UpdateDeviceInformation(Device deviceInformation)
        {
            _deviceInformation = deviceInformation;
        }
        #region Signature stuff
        /// <summary>
        /// Indicates whether signature information is added to the report.
        /// </summary>
        protected override bool AddSignature => true;
        /// <summary>
        /// Indicates whether device information section is added to the report.
        /// </summary>
        protected override bool AddDeviceInformationSection => true;
        /// <summary>
        /// Indicates the signature file.
        /// </summary>
        protected override string SignatureFile => _signatureFile;
        /// <summary>
        /// Indicates the device information.
        /// </summary>
        protected override Device DeviceInformation => _deviceInformation;
        #endregion
        #endregion
    }
}
