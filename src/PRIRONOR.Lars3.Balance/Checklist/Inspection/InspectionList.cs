/*
 * Supplies the ten balance inspection items, A to J, and the activity that runs them.
 * InspectionList builds new items and options on every read. InspectionActivity copies the items
 * from its IInspectionList at each reset and delegates its options to it, so every reset starts
 * with unanswered items. The option names are string keys rather than Text resources.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using static System.String;

namespace PRIRONOR.Lars3.Balance.Checklist.Inspection
{
	public class InspectionList : IInspectionList, IUniqueExtension
	{
		/// <summary>
		/// A new array and new items are created on each read, so callers that read it twice get
		/// separate item instances.
		/// </summary>
		public IEnumerable<IChecklistItem> Checklist => new[]
		{
			new ChecklistItem("A)", "CheckHousing",	"Balance:CheckHousing", CreateOptions()),
			new ChecklistItem("B)", "CheckDisplay", "Balance:CheckDisplay", CreateOptions()),
			new ChecklistItem("C)", "CheckDraftShield",	"Balance:CheckDraftShield",	CreateOptions()),
			new ChecklistItem("D)", "CheckDraftShieldDoors", "Balance:CheckDraftShieldDoors", CreateOptions()),
			new ChecklistItem("E)", "CheckWeighingPan", "Balance:CheckWeighingPan", CreateOptions()),
			new ChecklistItem("F)", "CheckLeveling", "Balance:CheckLeveling", CreateOptions()),
			new ChecklistItem("G)", "CheckProtectiveCover", "Balance:CheckProtectiveCover", CreateOptions()),
			new ChecklistItem("H)", "CheckACPowerAdapter", "Balance:CheckACPowerAdapter", CreateOptions()),
			new ChecklistItem("I)", "CheckConnectorsAndDataCables",	"Balance:CheckConnectorsAndDataCables",	CreateOptions()),
			new ChecklistItem("J)", "CheckCorrectFit", "Balance:CheckCorrectFit", CreateOptions()),
		};

		/// <summary>
		/// Each call returns new option instances: pass, fail and not available.
		/// </summary>
		public IChecklistItemOption[] CreateOptions()
		{
			return new IChecklistItemOption[]
			{
				new ChecklistItemOption
				{
					Name = "Balance:ChecklistResultPass",
					RelatedResult = ExecutorResult.Passed
				},
				new ChecklistItemOption
				{
					Name = "Balance:ChecklistResultFail",
					RelatedResult = ExecutorResult.Failed
				},
				new ChecklistItemOption
				{
					Name = "Balance:NA",
					RelatedResult = ExecutorResult.NotAvailable
				}
			};
		}
	}

    /// <summary>
    /// Runs the inspection checklist using items supplied by the injected list, which is not
    /// null-checked.
    /// </summary>
    public class InspectionActivity : ChecklistActivity
    {
	    private readonly IInspectionList _stepsList;

	    public InspectionActivity(IRecordService recordService, IInspectionList stepsList)
            :base(ChecklistActivityState.Started, recordService)
	    {
		    _stepsList = stepsList;
	    }

	    /// <summary>
	    /// Null until OnReset reads the list's Checklist.
	    /// </summary>
	    private IEnumerable<IChecklistItem> _items;

		public override string Name => Text.InspectionTitle;
		public override IEnumerable<IChecklistItem> Checklist => _items;
	    public override IEnumerable<IChecklistItemOption> ChecklistOptions => _stepsList.CreateOptions();

	    protected override void OnReset()
	    {
		    // Takes a fresh item set from the list on each reset, since InspectionList builds new
		    // items per read.
		    _items = _stepsList.Checklist;
			base.OnReset();
	    }
	}
}
