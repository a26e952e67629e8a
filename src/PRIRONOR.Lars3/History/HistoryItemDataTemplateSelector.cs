/*
 * Chooses the WPF DataTemplate for each row of a formatted record. It matches the row's runtime
 * type against a fixed list of record item classes and looks up a resource key built from the
 * class name. FindResource searches from the container outward and throws when a key is missing,
 * so every key must be defined in reachable resources. The chain is tested from top to bottom and
 * the first match wins.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.History
{
    public class HistoryItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            // Without a FrameworkElement container, or with a null item, there is nothing to look
            // resources up on, so null is returned.
            if (element != null && item != null) {
                // Because is also matches subclasses, a class derived from a type tested earlier
                // gets that earlier template. A new type must be placed above any base type it has
                // in this chain.
                if (item is ModuleNameSerialNumberParameter) {
                    return element.FindResource(@"ModuleNameSerialNumberParameterItemTemplate") as DataTemplate;
                } else if (item is Title) {
                    // The as cast yields null when the key names a resource that is not a
                    // DataTemplate.
                    return element.FindResource(@"TitleItemTemplate") as DataTemplate;
                } else if (item is TitleWithValue) {
                    return element.FindResource(@"TitleWithValueItemTemplate") as DataTemplate;
                } else if (item is Parameter) {
                    return element.FindResource(@"ParameterItemTemplate") as DataTemplate;
                } else if (item is Parameter2) {
                    return element.FindResource(@"Parameter2ItemTemplate") as DataTemplate;
                } else if (item is ParameterWithFixedWidth) {
                    return element.FindResource(@"ParameterWithFixedWidthItemTemplate") as DataTemplate;
                } else if (item is ChecklistParameter) {
                    return element.FindResource(@"ChecklistParameterItemTemplate") as DataTemplate;
                } else if (item is ChecklistSingleColumnParameter) {
                    return element.FindResource(@"ChecklistSingleColumnParameterItemTemplate") as DataTemplate;
                } else if (item is ChecklistWithAdditionalTextParameter) {
                    return element.FindResource(@"ChecklistWithAdditionalTextParameterItemTemplate") as DataTemplate;
                } else if (item is ChecklistWithAdditionalTextParameterHeader)
                {
                    // Unlike the other keys, this one ends in HeaderTemplate rather than
                    // ItemTemplate, and the resource must carry exactly this name.
                    return element.FindResource(@"ChecklistWithAdditionalTextParameterHeaderTemplate") as DataTemplate;
                } else if (item is MultipleValuesParameter) {
                    return element.FindResource(@"MultipleValuesParameterItemTemplate") as DataTemplate;
                } else if (item is TableHeader) {
                    return element.FindResource(@"TableHeaderItemTemplate") as DataTemplate;
                } else if (item is TableRow) {
                    return element.FindResource(@"TableRowItemTemplate") as DataTemplate;
                } else if (item is TableHeader2) {
                    return element.FindResource(@"TableHeader2ItemTemplate") as DataTemplate;
                } else if (item is TableRow2) {
                    return element.FindResource(@"TableRow2ItemTemplate") as DataTemplate;
                } else if (item is TableHeader3) {
                    return element.FindResource(@"TableHeader3ItemTemplate") as DataTemplate;
                } else if (item is TableRow3) {
                    return element.FindResource(@"TableRow3ItemTemplate") as DataTemplate;
                } else if (item is TableHeaderFixedEqualWidthBigTextWide) {
                    // These three headers are tested from the most specific name down. If they
                    // derive from each other, this order keeps each on its own template.
                    return element.FindResource(@"TableHeaderFixedEqualWidthBigTextWideItemTemplate") as DataTemplate;
                } else if (item is TableHeaderFixedEqualWidthBigText) {
                    return element.FindResource(@"TableHeaderFixedEqualWidthBigTextItemTemplate") as DataTemplate;
                } else if (item is TableHeaderFixedEqualWidth) {
                  return element.FindResource(@"TableHeaderFixedEqualWidthItemTemplate") as DataTemplate;
                } else if (item is TableRowFixedEqualWidth) {
                    return element.FindResource(@"TableRowFixedEqualWidthItemTemplate") as DataTemplate;
                } else if (item is TableHeaderRptAba) {
                    return element.FindResource(@"TableHeaderRptAbaItemTemplate") as DataTemplate;
                } else if (item is TableRowRptAba) {
                    return element.FindResource(@"TableRowRptAbaItemTemplate") as DataTemplate;
                } else if (item is TableHeaderRptAbaComb) {
                    return element.FindResource(@"TableHeaderRptAbaCombItemTemplate") as DataTemplate;
                } else if (item is TableRowRptAbaComb) {
                    return element.FindResource(@"TableRowRptAbaCombItemTemplate") as DataTemplate;
                } else if (item is TableHeaderWeighingSettingsReport) {
                    return element.FindResource(@"TableHeaderWeighingSettingsReportItemTemplate") as DataTemplate;
                } else if (item is TableRowWeighingSettingsReport) {
                    return element.FindResource(@"TableRowWeighingSettingsReportItemTemplate") as DataTemplate;
                } else if (item is TableHeaderMcLinDiff) {
                    return element.FindResource(@"TableHeaderMcLinDiffItemTemplate") as DataTemplate;
                } else if (item is TableRowMcLinDiff) {
                    return element.FindResource(@"TableRowMcLinDiffItemTemplate") as DataTemplate;
                } else if (item is TableHeaderLinDiff) {
                    return element.FindResource(@"TableHeaderLinDiffItemTemplate") as DataTemplate;
                } else if (item is TableRowLinDiff) {
                    return element.FindResource(@"TableRowLinDiffItemTemplate") as DataTemplate;
                }
            }

            // Any type not listed above falls through to null.
            return null;
        }
    }
}
