/*
 * Supplies the analyzer's fixed inspection checklist of fifteen items. Eleven visual checks
 * labeled A) to K) are followed by four internal checks with cleaning, labeled A) to D). Each item
 * gets its own option objects from CreateOptions, and every item is built with true as its last
 * argument.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Checklist.Inspection
{
    public class InspectionList
        : PRIRONOR.Lars3.Balance.Checklist.Inspection.IInspectionList
        , PRIRONOR.Lars3.IUniqueExtension
    {
        /// <summary>
        /// Builds a new array of new items on every read, so checks made on items from one read are
        /// absent from the next. Callers must keep the enumeration they edit.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist
        {
			get
			{
				// Labels restart at A) for the second group, so a label alone does not identify an
				// item. The second argument is distinct for all fifteen items, and the third
				// repeats it with a "MoistureAnalyzer:" prefix.
				return new []
				{
                    // I. Visual check
                    new ChecklistItem(               "A)", "InspectHousing",           "MoistureAnalyzer:InspectHousing",           CreateOptions(), true),
                    new ChecklistItem(               "B)", "InspectKeypadAndDisplay",  "MoistureAnalyzer:InspectKeypadAndDisplay",  CreateOptions(), true),
                    new ChecklistItem(               "C)", "InspectProtectiveCover",   "MoistureAnalyzer:InspectProtectiveCover",   CreateOptions(), true),
                    new ChecklistItem(               "D)", "InspectDraftShield",       "MoistureAnalyzer:InspectDraftShield",       CreateOptions(), true),
                    new ChecklistItem(               "E)", "InspectSampleHolder",      "MoistureAnalyzer:InspectSampleHolder",      CreateOptions(), true),
                    new ChecklistItem(               "F)", "InspectSampleHandler",     "MoistureAnalyzer:InspectSampleHandler",     CreateOptions(), true),
                    new ChecklistItem(               "G)", "InspectHalogenRadiator",   "MoistureAnalyzer:InspectHalogenRadiator",   CreateOptions(), true),
                    new ChecklistItem(               "H)", "InspectDryingUnit",        "MoistureAnalyzer:InspectDryingUnit",        CreateOptions(), true),
                    new ChecklistItem(               "I)", "InspectLevelingFoot",      "MoistureAnalyzer:InspectLevelingFoot",      CreateOptions(), true),
                    new ChecklistItem(               "J)", "InspectPowerCable",        "MoistureAnalyzer:InspectPowerCable",        CreateOptions(), true),
                    new ChecklistItem(               "K)", "InspectWearParts",         "MoistureAnalyzer:InspectWearParts",         CreateOptions(), true),

                    // II. Internal visual check plus cleaning 
                    new ChecklistItem(               "A)", "CheckInstrumentForDirt",   "MoistureAnalyzer:CheckInstrumentForDirt",   CreateOptions(), true),
                    new ChecklistItem(               "B)", "CheckBoardsEtc",           "MoistureAnalyzer:CheckBoardsEtc",           CreateOptions(), true),
                    new ChecklistItem(               "C)", "CheckBeltWheels",          "MoistureAnalyzer:CheckBeltWheels",          CreateOptions(), true),
                    new ChecklistItem(               "D)", "CheckAirDuct",             "MoistureAnalyzer:CheckAirDuct",             CreateOptions(), true)

				};
			}
		}

		/// <summary>
		/// Returns three new options per call in a fixed order: pass, fail and not available, each
		/// tied to its ExecutorResult. Names must stay distinct within a set, because the view
		/// model's check-all finds options by Name using Single.
		/// </summary>
		public IChecklistItemOption[] CreateOptions()
		{
			return new IChecklistItemOption[]
			{
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass",  RelatedResult = PRIRONOR.Lars3.ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail",  RelatedResult = PRIRONOR.Lars3.ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:NA",                   RelatedResult = PRIRONOR.Lars3.ExecutorResult.NotAvailable }
            };
        }
    }
}
