/*
 * Defines the customer report vocabulary: ids of standard items, value types, a tree of report
 * items with title, value, metadata and a pluggable serializer, and named table and row layouts. A
 * report is itself an item that files content into regions of the front page, main content and
 * last page.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Table;

namespace PRIRONOR.Lars3
{
  #region report item ids

  /// <summary>
  /// OverAllResults and OverallResult differ only in spelling but are distinct values, so matching
  /// by id needs the exact member.
  /// </summary>
  public enum ReportItemId
  {
    TestSettings,
    Measurements,
    OverAllResults,
    OverallResult,
    TestSettingsId,
    SettingsTable,
    MeasurementTable,
    ResultTable,
    ResultsId,
    OverallResultsId,
    SeriesResultsTable,
    ResultsSeriesTable,
    TableWeightValues,
    TableMeasurements,
    TableResultValues
  }

  #endregion // report item ids
}

namespace PRIRONOR.Lars3.CustomerReportFunctions
{
  namespace Interfaces
  {
    /// <summary>
    /// Members after TextKey are aliases that share a number. For example, INT32 and IntNumber are
    /// both 4, String is 2 like Text, and Date is 6.
    /// </summary>
    public enum EValueType
    {
      Empty,
      Unknown,
      Text,
      DezNumber,
      IntNumber,
      WeightValueInGramm,
      DateYyyyMmDd,
      KeyValueKey,
      KeyValueValue,
      TextKey,

      // Names the report writers use for the same value types
      String = Text,
      STRING = Text,
      kString = Text,
      Int = IntNumber,
      INT32 = IntNumber,
      INTEGER = IntNumber,
      Double = DezNumber,
      Date = DateYyyyMmDd,
      /// <summary>
      /// LOCALIZED_STRING, CULTURE_DEPENDEND_STRING and Tlv10 are all 9, like TextKey.
      /// </summary>
      LOCALIZED_STRING = TextKey,
      CULTURE_DEPENDEND_STRING = TextKey,
      Tlv10 = TextKey
    }

    /// <summary>
    /// A node of the report tree; children are reached by index or id, and each node links back to
    /// its parent.
    /// </summary>
    public interface ICustomerReportItem
    {
      // structure functions for child and parent handling
      int getNoOfChildren();
      /// <summary>
      /// The child is passed by ref, so the method is free to replace the caller's reference.
      /// </summary>
      void addChild(ref ICustomerReportItem inChild);
      ICustomerReportItem getChild(int index);
      ICustomerReportItem getChildById(string ItemId);
      List<ICustomerReportItem> getChildrenWhereIdContains(string idPart);
      ICustomerReportItem getParent();

      // data functions
      string getItemId();
      void setItemId(string inItemId);
      void setTitle(string inTitle);
      string getTitle();
      bool hasTitle();
      bool hasValue();
      bool hasChildren();
      EValueType getValueType();
      void setValueType(EValueType inValueType);
      string getValueTypeAsString();
      string getTitleAndValueAsOneString(string TitleValueSeperator);

      // function for serialize the data into the stream using any common serializer like StdSerializer
      void setSerializer(IReportItemSerializer ioSerializer);

      string getValue();

      void setValue(string inValue);

      bool serialize(string Prefix, string Postfix, ref StreamWriter ioStream);

      string getClassName();

      IDictionary<string, string> getMetaData();
      string getMetaDataValue(string key);
      void addMetaData(string key, string value);
    }

    public interface ICustomerReportPictureTable : ICustomerReportItem
    {
      List<CustomerReportItems.PictureData> PictureData { get; }
    }
    
    public interface ICustomerReportSignature
    {
      string SignatureValue { get; }
    }

    /// <summary>
    /// Writes any item to a stream and supplies the tab string and an error text for an item, so
    /// the output format is chosen per item through setSerializer.
    /// </summary>
    public interface IReportItemSerializer
    {
      bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream);
      string getTabulatorString();
      string getErrorString(ICustomerReportItem customerReportItem);
    }

    /// <summary>
    /// Each of the ten addItemTo methods files an item into one region: the metadata, or the
    /// header, body or footer of the front page, main content or last page.
    /// </summary>
    public interface ICustomerReport : ICustomerReportItem
    {
      void addItemToMetaData(ICustomerReportItem item);

      void addItemToFrontPageHeader(ICustomerReportItem item);

      void addItemToFrontPage(ICustomerReportItem item);

      void addItemToFrontPageFooter(ICustomerReportItem item);

      void addItemToMainContentHeader(ICustomerReportItem item);

      void addItemToMainContent(ICustomerReportItem item);

      void addItemToMainContentFooter(ICustomerReportItem item);

      void addItemToLastPageHeader(ICustomerReportItem item);

      void addItemToLastPage(ICustomerReportItem item);

      void addItemToLastPageFooter(ICustomerReportItem item);
    }
  }
  namespace CustomerReportItems
  {
    public enum NamedTableType
    {
      None,
      OneColumnTable,
      OneColumnNoGridTable,
      TwoColumnTable,
      TwoColumnChecklistTable,
      TwoColumnNoGridTable,
      LabeledTwoColumnsWithSpaceTable,
      LabeledTwoColumnsSplittedWithSpaceTable,
      ThreeColumnTable,
      ThreeColumnNoGridTable,
      ThreeColumnChecklistTable,
      LabeledThreeColumnsTable,
      FourColumnTable,
      FourColumnNoGridTable,
      LabeledFourColumnsTable,
      LabeledFourColumnsWithSpaceTable,
      LabeledFiveColumnsTable,
      OnePictureTable,
      TwoPictureTable
    }

    /// <summary>
    /// Each row type shares its number with the matching table type (both three-column checklist
    /// types are 10), and the picture tables, 17 and 18, have no row type.
    /// </summary>
    public enum NamedRowType
    {
      None,
      OneColumnRow,
      OneColumnNoGridRow,
      TwoColumnRow,
      TwoColumnChecklistTableRow,
      TwoColumnNoGridRow,
      LabeledTwoColumnsWithSpaceRow,
      LabeledTwoColumnsSplittedWithSpaceRow,
      ThreeColumnRow,
      ThreeColumnNoGridTableRow,
      ThreeColumnChecklistRow,
      LabeledThreeColumnsRow,
      FourColumnRow,
      FourColumnNoGridRow,
      LabeledFourColumnsRow,
      LabeledFourColumnsWithSpaceRow,
      LabeledFiveColumnsRow
    }
  }

}
