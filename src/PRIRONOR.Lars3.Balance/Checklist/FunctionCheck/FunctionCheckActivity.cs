/*
 * Defines the balance function check as a checklist activity with seven items, A to G. Each item
 * has its own pass, fail and not-available options. The item list is null until OnReset builds it.
 * Each reset replaces it with new items, and ChecklistOptions builds a fresh option array on every
 * read.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Checklist.FunctionCheck;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Checklist.FunctionCheck
{
	public class FunctionCheckActivity : ChecklistActivity
	{
		public override string Name => Text.FunctionCheckTitle;
		public override IEnumerable<IChecklistItem> Checklist => _items;
		public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

		/// <summary>
		/// Returns a new array each call, so items built from it share no option instances.
		/// </summary>
		private static IChecklistItemOption[] CreateOptions()
		{
			return new IChecklistItemOption[]
			{
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultPass,
					RelatedResult = ExecutorResult.Passed
				},
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultFail,
					RelatedResult = ExecutorResult.Failed
				},
				new ChecklistItemOption
				{
					Name = Text.NA,
					RelatedResult = ExecutorResult.NotAvailable
				}
			};
		}

		/// <summary>
		/// Null until the first OnReset, so Checklist returns null before then.
		/// </summary>
		private ChecklistItem[] _items;

		public FunctionCheckActivity(IRecordService recordService) : base(ChecklistActivityState.Started, recordService)
		{
		}

		protected override void OnReset()
		{
			// Rebuilding the items on each reset discards any results recorded in the previous
			// run.
			_items = new[]
			{
				new ChecklistItem("A)", "PerformStartupOfBalance",
					"Balance:PerformStartupOfBalance", CreateOptions()),

				new ChecklistItem("B)", "PerformTouchScreenTest",
					"Balance:PerformTouchScreenTest", CreateOptions()),

				new ChecklistItem("C)", "PerformDisplayTest",
					"Balance:PerformDisplayTest", CreateOptions()),

				new ChecklistItem("D)", "TestDraftShieldMotor",
					"Balance:TestDraftShieldMotor", CreateOptions()),

				new ChecklistItem("E)", "PerformInternalAdjustment",
					"Balance:PerformInternalAdjustment", CreateOptions()),

				new ChecklistItem("F)", "PerformSensitivityTest",
					"Balance:PerformSensitivityTest", CreateOptions()),

				new ChecklistItem("G)", "PerformPeripheralTest",
					"Balance:PerformPeripheralTest", CreateOptions())
			};

			base.OnReset();
		}
	}
}
