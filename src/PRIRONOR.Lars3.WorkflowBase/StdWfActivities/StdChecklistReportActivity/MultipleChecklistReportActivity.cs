/*
 * Builds the report section for an activity that holds several checklists and passes it to the
 * report file handler. The parent section is marked MultipleChecklist and records how many
 * checklists follow. For each checklist it stores a ChecklistName_i key whose value is the title
 * of a child section. That child is laid out as a NamedTable with the same row and column keys as
 * the single-checklist report. Table layout, option text and column mapping reuse the static
 * helpers of ChecklistReportActivity, and each part can be replaced through virtual hooks.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity
{
	public abstract class MultipleChecklistReportActivity : MultipleChecklistBaseActivity, IReportActivity
	{
		public const string MultipleChecklistKey_BinSectionConverterKey = "MultipleChecklist";
		public const string MultipleChecklistKey_NoOfChecklistsKey = "NoOfChecklists";
		public const string MultipleChecklistKey_ChecklistNameKey = "ChecklistName";
		public const string MultipleChecklistKey_SingleChecklistName = "SingleChecklist";
		public const string SingleCheckListTableIdForReportKey = "TableIdForReport";
		public const string SingleCheckListSectionNameKey = "SectionName";
		public const string SingleCheckListTitleKey = "ListTitle";

		public MultipleChecklistReportActivity(IMultipleBaseChecklist checklistItems, IRecordService recordService) : base(checklistItems, recordService)
		{
		}
		
		/// <summary>
		/// Checklists are numbered from 1 in enumeration order, matching NoOfChecklists. The
		/// parent's remark and extra data are written after all child sections are attached.
		/// </summary>
		protected override void AddReportBinEntry(ICustomerReportFileHandler CustomerReportFileHandler)
		{
			BinSection BinEntry = new BinSection(this);

			BinEntry.AddKeyValue("BinSectionConverter", MultipleChecklistKey_BinSectionConverterKey, EValueType.String);
			BinEntry.AddKeyValue(MultipleChecklistKey_NoOfChecklistsKey, ChecklistList.Count().ToString(), CustomerReportFunctions.Interfaces.EValueType.Double);

			int indexOfSingleCheckList = 1;
			foreach (var singleCheckList in ChecklistList)
			{
				AddSingleCheckListToMultipleCheckListBinEntry(ref BinEntry, singleCheckList, indexOfSingleCheckList);
				indexOfSingleCheckList++;
			}

			AddRemarkToBinEntry(ref BinEntry);
			AddMoreActivityResultData(ref BinEntry);
			CustomerReportFileHandler.AddDataToFile(BinEntry);
		}


		void AddSingleCheckListToMultipleCheckListBinEntry(ref BinSection multipleCheckListBinEntry, ISingleBaseChecklist singleCheckList, int indexOfSingleCheckList)
		{
			// For i = 2 the child section is titled SingleChecklist_2 and the parent gets
			// ChecklistName_2 = SingleChecklist_2, which links the parent key to the child title.
			string subSegmentTitle = MultipleChecklistKey_SingleChecklistName + "_" + indexOfSingleCheckList.ToString();
			string varName = MultipleChecklistKey_ChecklistNameKey + "_" + indexOfSingleCheckList.ToString();
			multipleCheckListBinEntry.AddKeyValue(varName, subSegmentTitle, EValueType.String);

			// A child section is created and attached even for a null checklist, so the numbering
			// stays continuous with NoOfChecklists.
			BinSection BinEntrySingleCheckList = new BinSection(this, subSegmentTitle);
			BinEntrySingleCheckList.AddKeyValue("BinSectionConverter", "NamedTable", EValueType.String);
			if (singleCheckList != null)
			{
				// The report table id, section name and title come straight from the checklist,
				// ahead of the standard table layout.
				BinEntrySingleCheckList.AddKeyValue(SingleCheckListTableIdForReportKey, singleCheckList.TableIdForReport, EValueType.String);
				BinEntrySingleCheckList.AddKeyValue(SingleCheckListSectionNameKey, singleCheckList.SectionName, EValueType.String);
				BinEntrySingleCheckList.AddKeyValue(SingleCheckListTitleKey, singleCheckList.Title, EValueType.String);

				AddTableAttributeToBinEntry(BinEntrySingleCheckList, singleCheckList);
				AddTableColumnMapping(BinEntrySingleCheckList);

				IEnumerable<IChecklistItem> checkList = singleCheckList.Checklist;
				// Rows and NoOfRows are written only when Checklist is non-null. ToList takes one
				// snapshot, so the count and the loop see the same items.
				if (checkList != null)
				{
					int rowIndex = 0;
					List<IChecklistItem> singleChecklistList = checkList.ToList();
					BinEntrySingleCheckList.AddKeyValue("NoOfRows", singleChecklistList.Count());
					foreach (var item in singleChecklistList)
					{
						rowIndex++;
						string postFix = "_" + rowIndex.ToString();
						AddCheckListItemToBinEntry(ref BinEntrySingleCheckList, item, postFix);

					}
				}
			}
			else
			{
				BinEntrySingleCheckList.AddKeyValue("NoOfRows", "0", EValueType.Double);
			}

			// Child sections get HasRemark False instead of Remark and RemarkLabel; the remark is
			// written once, on the parent.
			AddRemarkForSingleChecklistToBinEntry(ref BinEntrySingleCheckList);
			AddMoreActivityResultData(ref BinEntrySingleCheckList);

			multipleCheckListBinEntry.addChild(ref BinEntrySingleCheckList);

		}

		private void AddRemarkForSingleChecklistToBinEntry(ref BinSection binEntrySingleCheckList)
		{
			binEntrySingleCheckList.AddKeyValue("HasRemark", false.ToString(), EValueType.String);
		}

		protected virtual void AddTableAttributeToBinEntry(BinSection binEntry, ISingleBaseChecklist singleCheckList)
		{
			AddStdTableAttributeToBinEntry(binEntry, singleCheckList);
		}

		/// <summary>
		/// Column 1 and 2 labels come from the checklist's report titles, falling back to Title1 or
		/// Title2 when empty. Columns 3 to 5 keep fixed placeholders.
		/// </summary>
		public static void AddStdTableAttributeToBinEntry(BinSection BinEntry, ISingleBaseChecklist singleCheckList)
		{
			BinEntry.AddKeyValue("TableLabel", singleCheckList.Title, EValueType.String);
			BinEntry.AddKeyValue("TableKey", "", EValueType.String);

			string col1Title = singleCheckList.Column1TitleForReport;
			if (col1Title.Equals(""))
				col1Title = "Title1";
			BinEntry.AddKeyValue("TableColumnLabel_1", col1Title, EValueType.String);

			string col2Title = singleCheckList.Column2TitleForReport;
			if (col2Title.Equals(""))
				col2Title = "Title2";
			BinEntry.AddKeyValue("TableColumnLabel_2", col2Title, EValueType.String);

			BinEntry.AddKeyValue("TableColumnLabel_3", "Title3", EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_4", "Title4", EValueType.String);
			BinEntry.AddKeyValue("TableColumnLabel_5", "Title5", EValueType.String);
		}
		/// <summary>
		/// Reuses the single-checklist mapping so each column points at the row key prefixes
		/// written below.
		/// </summary>
		protected virtual void AddTableColumnMapping(BinSection BinEntry)
		{
			ChecklistReportActivity.AddStdTableColumnMapping(BinEntry);
		}
		/// <summary>
		/// Writes the same row keys as ChecklistReportActivity's row method, spelled as literals
		/// equal to its constants, but with no Instruction key.
		/// </summary>
		protected virtual void AddCheckListItemToBinEntry(ref BinSection BinEntry, IChecklistItem item, string PostFix)
		{
			BinEntry.AddKeyValue("RowLabel" + PostFix, "", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("RowKey" + PostFix, "", CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("Index" + PostFix, item.Index, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("Identifier" + PostFix, item.Identifier, CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("TextKey" + PostFix, item.TextKey, CustomerReportFunctions.Interfaces.EValueType.Tlv10);
			BinEntry.AddKeyValue("Option" + PostFix, ChecklistReportActivity.GetStdSelectedOptionAsString(item), CustomerReportFunctions.Interfaces.EValueType.String);
			BinEntry.AddKeyValue("IsEnabled" + PostFix, item.IsEditable.ToString(), CustomerReportFunctions.Interfaces.EValueType.String);
		}

		protected virtual void AddRemarkToBinEntry(ref BinSection BinEntry)
		{
			BinEntry.AddKeyValue("Remark", Remark, EValueType.String);
			BinEntry.AddKeyValue("RemarkLabel", Name, EValueType.String);
		}

		/// <summary>
		/// Called for the parent and for every child, so each section carries an
		/// AdditionalActivityData value.
		/// </summary>
		protected virtual void AddMoreActivityResultData(ref BinSection BinEntry)
		{
			BinEntry.AddKeyValue("AdditionalActivityData", "0", CustomerReportFunctions.Interfaces.EValueType.Double);
		}
	}
}
