using System;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportFunctions
{
    /// <summary>
    /// Root of a customer report. Its children are the report parts in a fixed order: metadata (0),
    /// front page (1), main content (2) and last page (3), followed by the headers and footers of the
    /// three pages. Items are added to the part they are meant for.
    /// </summary>
    [Serializable]
    public class CustomerReport : CustomerReportItem, ICustomerReport
    {
        private readonly CustomerReportPart m_MetaData = new CustomerReportPart("MetaData");
        private readonly CustomerReportPart m_FrontPage = new CustomerReportPart("FrontPage");
        private readonly CustomerReportPart m_MainContent = new CustomerReportPart("MainContent");
        private readonly CustomerReportPart m_LastPage = new CustomerReportPart("LastPage");
        private readonly CustomerReportPart m_FrontPageHeader = new CustomerReportPart("FrontPageHeader");
        private readonly CustomerReportPart m_FrontPageFooter = new CustomerReportPart("FrontPageFooter");
        private readonly CustomerReportPart m_MainContentHeader = new CustomerReportPart("MainContentHeader");
        private readonly CustomerReportPart m_MainContentFooter = new CustomerReportPart("MainContentFooter");
        private readonly CustomerReportPart m_LastPageHeader = new CustomerReportPart("LastPageHeader");
        private readonly CustomerReportPart m_LastPageFooter = new CustomerReportPart("LastPageFooter");

        public CustomerReport() : base("CustomerReport_Id")
        {
            foreach (var part in new[] { m_MetaData, m_FrontPage, m_MainContent, m_LastPage, m_FrontPageHeader, m_FrontPageFooter,
                                         m_MainContentHeader, m_MainContentFooter, m_LastPageHeader, m_LastPageFooter })
            {
                ICustomerReportItem item = part;
                addChild(ref item);
            }
        }

        public void addItemToMetaData(ICustomerReportItem item)
        {
            m_MetaData.addChild(ref item);
        }

        public void addItemToFrontPageHeader(ICustomerReportItem item)
        {
            m_FrontPageHeader.addChild(ref item);
        }

        public void addItemToFrontPage(ICustomerReportItem item)
        {
            m_FrontPage.addChild(ref item);
        }

        public void addItemToFrontPageFooter(ICustomerReportItem item)
        {
            m_FrontPageFooter.addChild(ref item);
        }

        public void addItemToMainContentHeader(ICustomerReportItem item)
        {
            m_MainContentHeader.addChild(ref item);
        }

        public void addItemToMainContent(ICustomerReportItem item)
        {
            m_MainContent.addChild(ref item);
        }

        public void addItemToMainContentFooter(ICustomerReportItem item)
        {
            m_MainContentFooter.addChild(ref item);
        }

        public void addItemToLastPageHeader(ICustomerReportItem item)
        {
            m_LastPageHeader.addChild(ref item);
        }

        public void addItemToLastPage(ICustomerReportItem item)
        {
            m_LastPage.addChild(ref item);
        }

        public void addItemToLastPageFooter(ICustomerReportItem item)
        {
            m_LastPageFooter.addChild(ref item);
        }
    }

    /// <summary>
    /// A part of the report; its class name is the name of the part and its id the name with "_Id".
    /// </summary>
    [Serializable]
    public class CustomerReportPart : CustomerReportItem
    {
        private readonly string m_PartName;

        public CustomerReportPart(string partName) : base(partName + "_Id")
        {
            m_PartName = partName;
        }

        public override string getClassName()
        {
            return m_PartName;
        }
    }
}
