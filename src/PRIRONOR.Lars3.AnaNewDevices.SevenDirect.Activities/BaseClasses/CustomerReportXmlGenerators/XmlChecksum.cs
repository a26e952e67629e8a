using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators
{
    /// <summary>
    /// Seals a report document with a checksum over its content, so that a later change to the
    /// stored file shows.
    /// </summary>
    public static class XmlChecksum
    {
        /// <summary>
        /// Name of the root attribute that holds the checksum.
        /// </summary>
        public const string ChecksumAttributeName = "Checksum";

        /// <summary>
        /// Sets the checksum attribute of the root element: the SHA-256 hash, in uppercase hex, of
        /// the root element's XML without that attribute. A checksum set before is replaced.
        /// </summary>
        public static void SetupCheckSum(XmlDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            XmlElement root = document.DocumentElement;
            if (root == null)
                return;

            root.RemoveAttribute(ChecksumAttributeName);
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(root.OuterXml));
            root.SetAttribute(ChecksumAttributeName, Convert.ToHexString(hash));
        }
    }
}
