using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    /// <summary>
    /// A table of pictures (e.g. the charts of a test), each with its header.
    /// </summary>
    [Serializable]
    public class PictureTable : Table, ICustomerReportPictureTable
    {
        public PictureTable(string inItemId, string inTitle = "")
            : base(inItemId, inTitle)
        {
        }

        /// <summary>
        /// A table with the id, title, value, metadata and pictures of the given one; the pictures
        /// are the same objects, held in a list of its own.
        /// </summary>
        public PictureTable(ICustomerReportPictureTable pictureTable)
            : base(pictureTable.getItemId(), pictureTable.getTitle(), pictureTable.getValue())
        {
            foreach (var metaData in pictureTable.getMetaData())
            {
                addMetaData(metaData.Key, metaData.Value);
            }
            PictureData.AddRange(pictureTable.PictureData);
        }

        public List<PictureData> PictureData { get; } = new List<PictureData>();
    }
}
