/*
 * Builds the report section for a single-checklist activity and passes it to the report file
 * handler. The section is marked as a NamedTable and gets a label, five column labels and a
 * column-to-key mapping. It then gets a NoOfRows count and one block of keys per checklist item
 * with a _1, _2, … suffix, and finally the remark and extra activity data. Virtual hooks let
 * subclasses replace each part. The public static helpers hold the standard table layout and
 * option text, and the multiple-checklist report also uses them.
 */
using System.Linq;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity
{
	public abstract class ChecklistReportActivity : ChecklistActivity, IReportActivity
	{
		// keys for report
		public const string ChecklistColumnKey_TextKey = "TextKey";
		public const string ChecklistColumnKey_Option = "Option";
		public const string ChecklistColumnKey_Index = "Index";
		public const string ChecklistColumnKey_Identifier = "Identifier";
		public const string ChecklistColumnKey_IsEnabled = "IsEnabled";
		public const string ChecklistColumnKey_Instruction = "Instruction";


		public ChecklistReportActivity(ChecklistActivityState initialState, IRecordService recordService) : base(initialState, recordService)
		{
		}

		#region public and protected methods

		/// <summary>
		/// Keys are written in a fixed order: converter, table attributes, mapping, rows, remark,
		/// extra data. With no checklist, only NoOfRows 0, the remark and the extra data follow the
		/// converter.
		/// </summary>
		protected override void AddReportBinEntry(ICustomerReportFileHandler CustomerReportFileHandler)
		{
			BinSection BinEntry = new BinSection(this);

			BinEntry.AddKeyValue("BinSectionConverter", "NamedTable", CustomerReportFunctions.Interfaces.EValueType.String);
			if (Checklist != null)
			{
				AddTableAttributeToBinEntry(BinEntry);
				AddTableColumnMapping(BinEntry);

				int rowIndex = 0;
				// NoOfRows matches the row blocks written below. For example, three items give
				// suffixes _1, _2 and _3, because rowIndex is raised before each suffix is built.
				BinEntry.AddKeyValue("NoOfRows", Checklist.Count().ToString(), CustomerReportFunctions.Interfaces.EValueType.Double);
				foreach (var item in Checklist)
				{

					rowIndex++;
					string postFix = "_" + rowIndex.ToString();
					AddCheckListItemToBinEntry(ref BinEntry, item, postFix);

				}
			}
			else
			{
				BinEntry.AddKeyValue("NoOfRows", "0", CustomerReportFunctions.Interfaces.EValueType.Double);
			}

			AddRemarkToBinEntry(ref BinEntry);
			AddMoreActivityResultData(ref BinEntry);

			CustomerReportFileHandler.AddDataToFile(BinEntry);
		}

		protected virtual void AddTableAttributeToBinEntry(BinSection BinEntry)
		{
			AddStdTableAttributeToBinEntry(BinEntry);
		}
		/// <summary>
		/// The table label is the section's own title, and the five column labels are fixed
		/// placeholders.
		/// </summary>
		public static void AddStdTableAttributeToBinEntry(BinSection BinEntry)
		{
			BinEntry.AddKeyValue("TableLabel", BinEntry.getTitle(), CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableKey", "", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_1", "Title1", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_2", "Title2", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_3", "Title3", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_4", "Title4", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_5", "Title5", CustomerReportFunctions.Interfaces.EValueType.String);
		}
		protected virtual void AddTableColumnMapping(BinSection BinEntry)
		{
			AddStdTableColumnMapping(BinEntry);
		}
		/// <summary>
		/// Maps table column n to the per-row key prefix it reads, e.g. column 2 takes its value
		/// from Option_k for row k. Instruction is written per row but is not mapped to a column.
		/// </summary>
		public static void AddStdTableColumnMapping(BinSection BinEntry)
		{
			BinEntry.AddKeyValue("TableColumnMappingKey_1", ChecklistColumnKey_TextKey, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnMappingKey_2", ChecklistColumnKey_Option, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnMappingKey_3", ChecklistColumnKey_Index, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnMappingKey_4", ChecklistColumnKey_Identifier, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TableColumnMappingKey_5", ChecklistColumnKey_IsEnabled, CustomerReportFunctions.Interfaces.EValueType.String);
		}
		/// <summary>
		/// Each row gets a blank RowLabel and RowKey plus one value per column key, all suffixed
		/// with PostFix. TextKey is the only value typed Tlv10, and IsEnabled carries the item's
		/// IsEditable flag.
		/// </summary>
		protected virtual void AddCheckListItemToBinEntry(ref BinSection BinEntry, IChecklistItem item, string PostFix)
		{
			BinEntry.AddKeyValue("RowLabel" + PostFix, "", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("RowKey" + PostFix, "", CustomerReportFunctions.Interfaces.EValueType.String);

			BinEntry.AddKeyValue(ChecklistColumnKey_Index + PostFix, item.Index, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue(ChecklistColumnKey_Identifier + PostFix, item.Identifier, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue(ChecklistColumnKey_TextKey + PostFix, item.TextKey, CustomerReportFunctions.Interfaces.EValueType.Tlv10);
			BinEntry.AddKeyValue(ChecklistColumnKey_Option + PostFix, GetStdSelectedOptionAsString(item), CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue(ChecklistColumnKey_IsEnabled + PostFix, item.IsEditable.ToString(), CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue(ChecklistColumnKey_Instruction + PostFix, item.Instruction, CustomerReportFunctions.Interfaces.EValueType.String);
		}
		/// <summary>
		/// The remark text is paired with the activity Name as its label.
		/// </summary>
		protected virtual void AddRemarkToBinEntry(ref BinSection BinEntry)
		{
			BinEntry.AddKeyValue("Remark", Remark, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("RemarkLabel", Name, CustomerReportFunctions.Interfaces.EValueType.String);
		}
		/// <summary>
		/// The default extra data is a Double-typed 0; overrides can write their own result data
		/// here instead.
		/// </summary>
		protected virtual void AddMoreActivityResultData(ref BinSection BinEntry)
		{
			BinEntry.AddKeyValue("AdditionalActivityData", "0", CustomerReportFunctions.Interfaces.EValueType.Double);
		}

		/// <summary>
		/// Returns the Name of the first checked option and stops, so with options A and B both
		/// checked it gives A. With none checked, or no options, it returns an empty string.
		/// </summary>
		public static string GetStdSelectedOptionAsString(IChecklistItem item)
		{
			string option = "";
			foreach (var opt in item.Options)
			{
				if (opt.IsChecked)
				{
					option += opt.Name;
					return option;
				}
			}
			return option;
		}
		#endregion
	}
}
