using System.Net;

namespace PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper
{
    /// <summary>
    /// Text helpers for the certificate tables.
    /// </summary>
    public static class CertificateTableHelper
    {
        /// <summary>
        /// Encodes the characters that have a meaning in HTML and XML, so free text such as a remark
        /// can be written into the report as it is.
        /// </summary>
        public static string ConvertToSafeHtmlString(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }
    }
}
