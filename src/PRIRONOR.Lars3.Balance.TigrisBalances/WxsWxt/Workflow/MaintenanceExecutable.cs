/*
 * Narrows the Tigris maintenance workflow so that its load-min-weigh-data chapter steps run only
 * when the balance reports a terminal. InitializeLoadMinWeighDataState stores that answer in
 * _hasTerminal. The four chapter overrides forward to the base while the flag is true and
 * otherwise do nothing.
 */
using System;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.TigrisBalances.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Adjustment.Eccentricity;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow
{
    public class MaintenanceExecutable : PRIRONOR.Lars3.Balance.TigrisBalances.Workflow.MaintenanceExecutable
    {
        /// <summary>
        /// The flag starts false, so the chapter overrides skip the base behavior until the
        /// terminal query has returned true.
        /// </summary>
        private bool _hasTerminal = false;
        public MaintenanceExecutable(
            IRecordService recordService,
            IActivityFactory activityFactory,
            ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow,
            IAsFoundTestWorkflow asFoundTestWorkflow,
            IAsLeftTestWorkflow asLeftTestWorkflow,
            IServiceDataWorkflow serviceDataWorkflow,
            ICore core,
            DSM.IDsmService dsmService,
            IMediaManager mediaManager,
            IBalance balance
        ) : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, core, dsmService, mediaManager, balance, false) { }

        /// <summary>
        /// Being async void, this method returns control to its caller at the await, and
        /// _hasTerminal is written only when the terminal query completes.
        /// </summary>
        protected override async void InitializeLoadMinWeighDataState()
        {
            // Casts to this family's Balance type to reach HasTerminal, and runs the query with no
            // cancellation.
            _hasTerminal = await ((Balance)Balance).HasTerminal(System.Threading.CancellationToken.None);
        }
        /// <summary>
        /// With no terminal the upcoming min-weigh chapter is not inserted, and the same gate
        /// applies to the three overrides below.
        /// </summary>
        protected override void InsertLoadMinWeighDataUpcomingChapter(int index, string item)
        {
            if (_hasTerminal)
                base.InsertLoadMinWeighDataUpcomingChapter(index, item);
        }
        protected override void SetChaptersIsOpenByIndex()
        {
            if (_hasTerminal)
                base.SetChaptersIsOpenByIndex();
        }
        protected override void InsertLoadMinWeighDataChapter()
        {
            if (_hasTerminal)
                base.InsertLoadMinWeighDataChapter();
        }
        protected override void SetChaptersIsOpenByName()
        {
            if (_hasTerminal)
                base.SetChaptersIsOpenByName();
        }
    }
}
