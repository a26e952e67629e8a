using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    /// <summary>
    /// One picture of a picture table with its header. A new instance is an empty picture.
    /// </summary>
    [Serializable]
    public class PictureData
    {
        public string Header { get; set; } = "";

        /// <summary>
        /// The picture, base64 encoded.
        /// </summary>
        public string Data { get; set; } = "";

        public void UpdateHeader(string header)
        {
            Header = header ?? "";
        }
    }
}
