namespace PRIRONOR.Lars3.Record
{
    /// <summary>
    /// One line of a formatted result. Each concrete type has its own template in the history
    /// details view; its string properties are written as attributes and its string arrays as
    /// child elements when the record is stored.
    /// </summary>
    public abstract class FormattedResultItem
    {
    }

    /// <summary>
    /// A heading; Key is a text id that is translated when shown.
    /// </summary>
    public class Title : FormattedResultItem
    {
        public string Key { get; set; }
    }

    /// <summary>
    /// A heading followed by a value.
    /// </summary>
    public class TitleWithValue : FormattedResultItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Base of the key/value lines; how key and value are shown depends on the concrete type.
    /// </summary>
    public abstract class KeyValueItem : FormattedResultItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Translated key, value shown as written.
    /// </summary>
    public class Parameter : KeyValueItem
    {
    }

    /// <summary>
    /// Like <see cref="Parameter"/>, laid out in the second column style.
    /// </summary>
    public class Parameter2 : KeyValueItem
    {
    }

    /// <summary>
    /// Like <see cref="Parameter"/>, with a fixed width key column.
    /// </summary>
    public class ParameterWithFixedWidth : KeyValueItem
    {
    }

    /// <summary>
    /// Key and value are both text ids that are translated when shown.
    /// </summary>
    public class TranslatableParameter : KeyValueItem
    {
    }

    /// <summary>
    /// Only the key is translated; the value is shown as written.
    /// </summary>
    public class TranslatableParameterKeyOnly : KeyValueItem
    {
    }

    /// <summary>
    /// Name and serial number of a module.
    /// </summary>
    public class ModuleNameSerialNumberParameter : KeyValueItem
    {
    }

    /// <summary>
    /// One answered checklist item.
    /// </summary>
    public class ChecklistParameter : KeyValueItem
    {
    }

    /// <summary>
    /// A checklist item shown in a single column.
    /// </summary>
    public class ChecklistSingleColumnParameter : KeyValueItem
    {
    }

    /// <summary>
    /// A checklist item with an additional text (KeyAdditional).
    /// </summary>
    public class ChecklistWithAdditionalTextParameter : KeyValueItem
    {
        public string KeyAdditional { get; set; }
    }

    /// <summary>
    /// Header line above checklist items with additional text.
    /// </summary>
    public class ChecklistWithAdditionalTextParameterHeader : KeyValueItem
    {
        public string KeyAdditional { get; set; }
    }

    /// <summary>
    /// A key with several values.
    /// </summary>
    public class MultipleValuesParameter : FormattedResultItem
    {
        public string Key { get; set; }

        public string[] Values { get; set; }
    }

    /// <summary>
    /// A key with several values, all of them translated.
    /// </summary>
    public class TranslatableMultipleValuesParameter : MultipleValuesParameter
    {
    }

    /// <summary>
    /// Base of the table header lines: one text id per column.
    /// </summary>
    public abstract class TableHeaderItem : FormattedResultItem
    {
        public string[] Keys { get; set; }
    }

    /// <summary>
    /// Base of the table rows: one value per column.
    /// </summary>
    public abstract class TableRowItem : FormattedResultItem
    {
        public string[] Values { get; set; }
    }

    public class TableHeader : TableHeaderItem
    {
    }

    public class TableRow : TableRowItem
    {
    }

    /// <summary>
    /// A table row whose values are text ids that are translated when shown.
    /// </summary>
    public class TranslatableTableRow : TableRowItem
    {
    }

    public class TableHeader2 : TableHeaderItem
    {
    }

    public class TableRow2 : TableRowItem
    {
    }

    public class TableHeader3 : TableHeaderItem
    {
    }

    public class TableRow3 : TableRowItem
    {
    }

    public class TableHeaderFixedEqualWidth : TableHeaderItem
    {
    }

    public class TableHeaderFixedEqualWidthBigText : TableHeaderItem
    {
    }

    public class TableHeaderFixedEqualWidthBigTextWide : TableHeaderItem
    {
    }

    public class TableRowFixedEqualWidth : TableRowItem
    {
    }

    public class TableHeaderRptAba : TableHeaderItem
    {
    }

    public class TableRowRptAba : TableRowItem
    {
    }

    public class TableHeaderRptAbaComb : TableHeaderItem
    {
    }

    public class TableRowRptAbaComb : TableRowItem
    {
    }

    public class TableHeaderWeighingSettingsReport : TableHeaderItem
    {
    }

    public class TableRowWeighingSettingsReport : TableRowItem
    {
    }

    public class TableHeaderMcLinDiff : TableHeaderItem
    {
    }

    public class TableRowMcLinDiff : TableRowItem
    {
    }

    public class TableHeaderLinDiff : TableHeaderItem
    {
    }

    public class TableRowLinDiff : TableRowItem
    {
    }
}
