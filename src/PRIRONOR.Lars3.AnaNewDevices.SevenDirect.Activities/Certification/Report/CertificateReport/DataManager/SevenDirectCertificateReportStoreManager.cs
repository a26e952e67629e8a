/*
 * Stores an export copy of a certificate report. It loads the XML file, stamps the root element
 * with the current time and the DSM device id, applies the checksum, and writes the result on a
 * single line. The copy goes to the export storage folder under a name built from the source file
 * name and the device id.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager
{
    public class SevenDirectCertificateReportStoreManager : ISevenDirectCertificateReportStoreManager, IUniqueExtension
    {
        /// <summary>
        /// Static, so all instances share it, and each constructor call overwrites it with the
        /// current device id.
        /// </summary>
        static string _deviceId;

        public SevenDirectCertificateReportStoreManager(ICore core)
        {
            _deviceId = core.Context.DsmDevice.Id.ToString();
        }

        public void StoreCertificateReport(string certificateReportFullPath)
        {
            XmlDocument xmlDocumentCr = new XmlDocument();
            xmlDocumentCr.Load(certificateReportFullPath);

            XmlElement xmlElementCr = xmlDocumentCr.DocumentElement;
            // Local time with four fractional second digits.
            string time = XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ss.ffff");
            // The null-conditional skips both attributes when the document has no root element.
            xmlElementCr?.SetAttribute("Timestamp", time);
            xmlElementCr?.SetAttribute("DsmDeviceId", _deviceId);
            // Runs after both attributes are set, so they are already in the document it
            // processes.
            XmlChecksum.SetupCheckSum(xmlDocumentCr);

            // Writes the document as one line with no XML declaration, in UTF-8 without a byte
            // order mark.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = false,
                OmitXmlDeclaration = true,
                IndentChars = "",
                NewLineChars = "",
                Encoding = new UTF8Encoding(false)
            };

            // Drops the extension and every occurrence of WithInputsTest, then appends the device
            // id: CertWithInputsTest.xml with device 7 becomes Cert_7.xml.
            string fileName = (Path.GetFileNameWithoutExtension(certificateReportFullPath)).Replace("WithInputsTest", "") + "_"
                              + _deviceId + ".xml";
            string folderName = CommonBaseConstants.CertificateExportStoragePath;
            string fullPath = Path.Combine(folderName, fileName);

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            using (XmlWriter writer = XmlWriter.Create(fullPath, settings))
            {
                xmlDocumentCr.WriteTo(writer);
            }
        }
    }
}
