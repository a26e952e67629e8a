/*
 * Defines the operational checks step as a checklist report activity with four items, A to D,
 * covering touch, display, power button and status light. The item texts come from CellulaText
 * resources, and each item has its own five-answer option array. OnReset builds the items and then
 * calls the base reset.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.FunctionalChecks
{
    public class FunctionalChecksActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Null until OnReset first runs; Checklist returns it as is.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name
        {
            get { return CommonBaseClassesText.OperationalChecksTitle; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// A new array on each read, not the arrays held by the items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Returns a new array on each call. Pass and Replaced both map to Passed, Fail to Failed,
        /// NeedAttention to Attention and NA to NotAvailable, so a replaced part still counts as a
        /// passing check.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed,
                },
                 new ChecklistItemOption
                {
                    Name = "Balance:Replaced",
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultNeedAttention",
                    RelatedResult = ExecutorResult.Attention,
                },
                new ChecklistItemOption
                {
                    Name = ("Balance:NA"),
                    RelatedResult = ExecutorResult.NotAvailable,
                }
            };
        }

        public FunctionalChecksActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

        protected override void OnReset()
        {
            // Replaced on every reset before base.OnReset() runs, so each run gets new item
            // objects and new option arrays.
            _items = new[]
            {
                new ChecklistItem("A)",CellulaText.TouchFunctionalityWorksProperly,
                    "Cellula:TouchFunctionalityWorksProperly", CreateOptions()),

                new ChecklistItem("B)",CellulaText.DisplayFunctionsWithoutErrors,
                    "Cellula:DisplayFunctionsWithoutErrors", CreateOptions()),

                new ChecklistItem("C)",CellulaText.PowerButtonIsResponsive,
                    "Cellula:PowerButtonIsResponsive", CreateOptions()),
                    
                new ChecklistItem("D)",CellulaText.StatusLightFunctionsProperly,
                    "Cellula:StatusLightFunctionsProperly", CreateOptions()),
            };

            base.OnReset();
        }
    }
}
