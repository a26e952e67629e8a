/*
 * Defines the preparation step as a checklist of eight items, A to H, created without answer
 * options. ChecklistOptions is empty, and the items are rebuilt on each reset. When results are
 * written, AppendRemarks adds a fixed "performed: yes" entry followed by the user's remark.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Checklist.Preparation
{
	public class PreparationActivity : ChecklistActivity
	{
		public PreparationActivity(IRecordService recordService)
			: base(ChecklistActivityState.Started, recordService)
		{
		}

		private ChecklistItem[] _items;

		public override string Name => Text.PreparationTitle;

		public override IEnumerable<IChecklistItem> Checklist => _items;

		/// <summary>
		/// Returns an empty array rather than null, so callers can enumerate it without a null
		/// check.
		/// </summary>
		public override IEnumerable<IChecklistItemOption> ChecklistOptions => new IChecklistItemOption[0];

		protected override void OnReset()
		{
			// These items are built without an options array, unlike the other checklists here.
			_items = new[]
			{
				new ChecklistItem("A)", "CheckOrder", "Balance:CheckOrder"),
				new ChecklistItem("B)", "MeetCustomer", "Balance:MeetCustomer"),
				new ChecklistItem("C)", "CheckForErrorsSinceLastService", "Balance:CheckForErrorsSinceLastService"),
				new ChecklistItem("D)", "DiscussWorkToBeDone", "Balance:DiscussWorkToBeDone"),
				new ChecklistItem("E)", "DiscussOperationOfInstrument", "Balance:DiscussOperationOfInstrument"),
				new ChecklistItem("F)", "ConfirmEnvironment", "Balance:ConfirmEnvironment"),
				new ChecklistItem("G)", "CheckOnSafetyMeasures", "Balance:CheckOnSafetyMeasures"),
				new ChecklistItem("H)", "CheckWhoIsInCharge", "Balance:CheckWhoIsInCharge")
			};
			base.OnReset();
		}

		protected override void AppendRemarks(FormattedResult formattedResult)
		{
			// Uses translatable keys for both the key and the value, so the report shows a
			// localized "performed: yes".
			formattedResult.AppendParameter(new TranslatableParameter
				{
					Key = "CommonBaseClasses:Performed",
					Value = "CommonBaseClasses:Yes"
				}
			);
			// The remark is a plain Parameter, so its text is written as the user entered it and
			// is not translated.
			formattedResult.AppendParameter(new Parameter
				{
					Key = "Base:RemarksTitle",
					Value = Remark
				}
			);
		}
	}
}
