/*
 * Finds BinSection children of a report item and reads the items that lie between them. Every
 * search walks the parent's children by index, keeps only those that are BinSection instances,
 * filters them by type, state or id, and stores the hit's position in its ReadingChildIndex. The
 * Next and Last searches resume one past that stored index, and the position helpers count or
 * fetch neighbouring children from it, so they need sections returned by these searches. The
 * constants are the entry keys that BinSectionCreatorTool writes and BinSectionConverter reads to
 * rebuild tables, rows and documents.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public class BinReportReader
    {
        #region public statics

        #region Special BinSection Keys/Values
        /// <summary>
        /// Key whose value selects how a BinSection is converted back: BinSectionConverter builds a
        /// named table only when it holds BinSectionConverterValue_NamedTable, and an XDocument
        /// only when it holds BinSectionConverterValue_XDocument.
        /// </summary>
        public const string BinSectionConverterKey = "BinSectionConverter";
        public const string BinSectionConverterValue_NamedTable = "NamedTable";

        /// <summary>
        /// Header entries written by NamedTableCreator_AddTableHeaderToBinSection and read by
        /// ConverterBinSectionToNamedTable; all five column labels are written, as "" when the
        /// caller gives none.
        /// </summary>
        public const string TableLabelAttrKey = "TableLabel";
        public const string TableKeyAttrKey = "TableKey";
        public const string TableColumnLabelAttrKey_1 = "TableColumnLabel_1";
        public const string TableColumnLabelAttrKey_2 = "TableColumnLabel_2";
        public const string TableColumnLabelAttrKey_3 = "TableColumnLabel_3";
        public const string TableColumnLabelAttrKey_4 = "TableColumnLabel_4";
        public const string TableColumnLabelAttrKey_5 = "TableColumnLabel_5";

        /// <summary>
        /// Per-row key prefixes; the stored key adds "_" and the 1-based row number, so the second
        /// row's label is under "RowLabel_2".
        /// </summary>
        public const string RowLabelAttrKey = "RowLabel";
        public const string RowKeyAttrKey = "RowKey";

        /// <summary>
        /// Column mapping entries: each holds a prefix, and the cell of row n in that column is
        /// stored under prefix + "_" + n. The base key is also joined at run time with "_" and a
        /// column index in the int overload of NamedTableCreator_AddCellToLastTableRowOfBinSection.
        /// </summary>
        public const string TableColumnMappingKey = "TableColumnMappingKey";
        public const string TableColumnMappingKey_1 = TableColumnMappingKey + @"_1";
        public const string TableColumnMappingKey_2 = TableColumnMappingKey + @"_2";
        public const string TableColumnMappingKey_3 = TableColumnMappingKey + @"_3";
        public const string TableColumnMappingKey_4 = TableColumnMappingKey + @"_4";
        public const string TableColumnMappingKey_5 = TableColumnMappingKey + @"_5";

        /// <summary>
        /// Row count of a named table: the header sets it to 0 and each added row raises it by one;
        /// the creator methods treat a negative read as meaning no table exists yet.
        /// </summary>
        public const string TableNoOfRowsKey = "NoOfRows";

        public const string BinSectionConverterValue_XDocument = "XDocument";

        public const string BinSectionRecordTypeKey = "BinSectionRecordType";

        public const string BinSectionHasRemarkKey = "HasRemark";

        public const string BinSectionRemarkLabelKey = "RemarkLabel";
        public const string BinSectionRemarkKey = "Remark";


        public const string BinSectionActivityResultKey = "ActivityResult";

        public const string NoOfAdditionalActivityDataKey = "AdditionalActivityData";

        /// <summary>
        /// Counter of the child sections added through BinSection_AddSubBinSection.
        /// </summary>
        public const string NoOfSubBinSectionDataKey = "NoOfSubBinSectionDataKey";

        public const string MethodIdKey = "MethodId";
        public const string MethodResultKey = "MethodResult";
        public const string RecordTypeKey = "RecordType";

        public const string ParameterNameKey = "ParameterName";

        public const string SensorTypeKey = "SensorType";
        public const string SensorSerialNumberKey = "SensorSerialNumber";
        public const string SensorChannelKey = "Channel";

        #endregion

        #region static methods for getting BinSections


        /// <summary>
        /// Returns the first BinSection child, skipping children of other item types, or null for a
        /// null parent or when nothing matches. Its position goes into ReadingChildIndex so the
        /// Next searches can continue after it.
        /// </summary>
        public static BinSection GetFirstBinSelection(ICustomerReportItem parentItem)
        {
            if (null == parentItem)
                return null;
            for (int i = 0; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                if (null != res)
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetFirstBinSelection, but matches only WorkflowBasePro sections in the given state,
        /// and always scans from child 0.
        /// </summary>
        public static BinSection GetWorkflowStateBinSelection(BinSectionState state, ICustomerReportItem parentItem)
        {
            if (null == parentItem)
                return null;
            for (int i = 0; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                if (null != res && BinSectionType.WorkflowBasePro == res.SectionType && state == res.State)
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;
        }


        /// <summary>
        /// Resumes one past actBinSection's ReadingChildIndex; a null section or a negative index
        /// restarts at child 0. Example: a section last found at index 3 makes the scan begin at
        /// index 4.
        /// </summary>
        public static BinSection GetNextBinSelection(BinSection actBinSection, ICustomerReportItem parentItem)
        {
            if (null == parentItem)
                return null;
            int nextIndex = 0;
            if (null != actBinSection && actBinSection.ReadingChildIndex >= 0)
                nextIndex = actBinSection.ReadingChildIndex + 1;
            for (int i = nextIndex; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                if (null != res)
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;

        }

        /// <summary>
        /// Same resume rule as GetNextBinSelection, with only sections of the given SectionType
        /// accepted.
        /// </summary>
        public static BinSection GetNextBinSelectionWithType(BinSectionType type, BinSection actBinSection, ICustomerReportItem parentItem)
        {
            if (null == parentItem)
                return null;
            int nextIndex = 0;
            if (null != actBinSection && actBinSection.ReadingChildIndex >= 0)
                nextIndex = actBinSection.ReadingChildIndex + 1;
            for (int i = nextIndex; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                if (null != res && type == res.SectionType)
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;

        }


        /// <summary>
        /// move from actBinSection on to pareItem and search for last BinSection with according id
        /// </summary>
        /// <param name="Id">id to search</param>
        /// <param name="parentItem">parentItem to search in</param>
        /// <param name="actBinSection">actual</param>
        /// <returns></returns>
        public static BinSection GetLastBinSelectionWithID(string Id, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            // Repeats GetNextBinSelectionWithID, each hit becoming the start of the next search,
            // until no hit is left, and keeps the final one. Returns null when nothing matches
            // after actBinSection. The ReadingChildIndex of every hit is set on the way.
            var last = GetNextBinSelectionWithID(Id, parentItem, actBinSection);
            BinSection res = null;
            while (null != last)
            {
                res = last;
                last = GetNextBinSelectionWithID(Id, parentItem, res);
            }
            return res;
        }

        /// <summary>
        /// move from actBinSection on to pareItem and search for last BinSection with according id
        /// </summary>
        /// <param name="Id">id to search</param>
        /// <param name="parentItem">parentItem to search in</param>
        /// <param name="actBinSection">actual</param>
        /// <returns></returns>
        public static BinSection GetLastBinSelectionWithIDStartsWith(string Id, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            // Same loop as GetLastBinSelectionWithID, using the prefix match.
            var last = GetNextBinSelectionWithIDStartsWith(Id, parentItem, actBinSection);
            BinSection res = null;
            while (null != last)
            {
                res = last;
                last = GetNextBinSelectionWithIDStartsWith(Id, parentItem, res);
            }
            return res;
        }

        /// <summary>
        /// move from actBinSection on to pareItem and search for last BinSection with contains idContains as substring
        /// </summary>
        /// <param name="IdContainsString">idContains to search</param>
        /// <param name="parentItem">parentItem to search in</param>
        /// <param name="actBinSection">actual</param>
        /// <returns></returns>
        public static BinSection GetLastBinSelectionWithIDContains(string IdContainsString, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            // Same loop as GetLastBinSelectionWithID, using the substring match.
            var last = GetNextBinSelectionWithIDContains(IdContainsString, parentItem, actBinSection);
            BinSection res = null;
            while (null != last)
            {
                res = last;
                last = GetNextBinSelectionWithIDContains(IdContainsString, parentItem, res);
            }
            return res;
        }

        /// <summary>
        /// The id is compared with string ==, an exact, case-sensitive match. With actBinSection
        /// null, the whole child list is searched.
        /// </summary>
        public static BinSection GetNextBinSelectionWithID(string Id, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            if (null == parentItem)
                return null;
            int nextIndex = 0;
            if (null != actBinSection && actBinSection.ReadingChildIndex >= 0)
                nextIndex = actBinSection.ReadingChildIndex + 1;
            for (int i = nextIndex; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                if (null != res && res.getItemId() == Id)
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;
        }

        public static BinSection GetNextBinSelectionWithIDStartsWith(string IdStartString, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            if (null == parentItem)
                return null;
            int nextIndex = 0;
            if (null != actBinSection && actBinSection.ReadingChildIndex >= 0)
                nextIndex = actBinSection.ReadingChildIndex + 1;
            for (int i = nextIndex; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                // StartsWith(string) compares using the current culture.
                if (null != res && res.getItemId().StartsWith(IdStartString))
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;
        }

        public static BinSection GetNextBinSelectionWithIDContains(string IdContainsString, ICustomerReportItem parentItem, BinSection actBinSection = null)
        {
            if (null == parentItem)
                return null;
            int nextIndex = 0;
            if (null != actBinSection && actBinSection.ReadingChildIndex >= 0)
                nextIndex = actBinSection.ReadingChildIndex + 1;
            for (int i = nextIndex; i < parentItem.getNoOfChildren(); i++)
            {
                BinSection res = parentItem.getChild(i) as BinSection;
                // Contains(string) is an ordinal, case-sensitive substring test.
                if (null != res && res.getItemId().Contains(IdContainsString))
                {
                    res.ReadingChildIndex = i;
                    return res;
                }
            }
            return null;
        }
        #endregion

        #region static methods for reading Data from BinSection/ICustomerReportItems
        /// <summary>
        /// Counts the children strictly between the two sections from their ReadingChildIndex
        /// values. Example: start 2 and end 5 give 5 - 1 - 2 = 2, namely children 3 and 4. Adjacent
        /// sections give 0. A null section, an unset start index, or an end that is not after the
        /// start gives -1.
        /// </summary>
        public static int GetNoOfItemsBetweenTwoBinSelection(BinSection StartBinSection, BinSection EndBinSection)
        {
            if (null == StartBinSection ||
                null == EndBinSection ||
                StartBinSection.ReadingChildIndex < 0 ||
                EndBinSection.ReadingChildIndex <= StartBinSection.ReadingChildIndex
                )
            {
                return -1;
            }
            return EndBinSection.ReadingChildIndex - 1 - StartBinSection.ReadingChildIndex;
        }

        /// <summary>
        /// Returns the child at the section's index plus Offset, so Offset 1 is the item right
        /// after the section and Offset 0 is the section itself. Returns null for a null argument,
        /// an unset index, or a position at or past the child count.
        /// </summary>
        public static ICustomerReportItem GetICustomerReportItemAfterBinSection(BinSection StartBinSection, int Offset, ICustomerReportItem parentItem)
        {
            if (null == StartBinSection ||
                null == parentItem ||
                StartBinSection.ReadingChildIndex < 0 ||
                parentItem.getNoOfChildren() <= StartBinSection.ReadingChildIndex + Offset
                )
            {
                return null;
            }
            return parentItem.getChild((StartBinSection.ReadingChildIndex + Offset));
        }

        public static BinSection GetNextChapterBinSelection(BinSection actBinSection, ICustomerReportItem parentItem)
        {
            return GetNextBinSelectionWithType(BinSectionType.ChapterBasePro, actBinSection, parentItem);
        }

        /// <summary>
        /// Finds the next section whose id contains "::XDocument::". Unlike the other Next methods,
        /// this one takes the parent first.
        /// </summary>
        public static BinSection GetNextXDocumentBinSelection(ICustomerReportItem parentItem, BinSection actBinSection)
        {
            return GetNextBinSelectionWithIDContains("::XDocument::", parentItem, actBinSection);
        }




        #endregion

        #endregion
    }
}
