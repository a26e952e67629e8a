namespace PRIRONOR.Lars3.Balance.Checklist.FinalSteps
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Record;

    /// <summary>
    /// Class FinalStepsActivity.
    /// </summary>
    public class FinalStepsActivity : ChecklistActivity
    {
        /// <summary>
        /// The core
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// The balance
        /// </summary>
        private readonly IBalance _balance;

        /// <summary>
        /// The record service
        /// </summary>
        private readonly IRecordService _recordService;

        /// <summary>
        /// The steps list
        /// </summary>
        private readonly IFinalStepsList _stepsList;

        /// <summary>
        /// The checklist items
        /// </summary>
        private IEnumerable<IChecklistItem> _items;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get { return Text.FinalStepsTitle; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FinalStepsActivity"/> class.
        /// </summary>
        /// <param name="core">The core.</param>
        /// <param name="balance">The balance.</param>
        /// <param name="recordService">The record service.</param>
        /// <param name="stepsList">The steps list.</param>
        public FinalStepsActivity(ICore core, IBalance balance, IRecordService recordService,
            IFinalStepsList stepsList)
            : base(ChecklistActivityState.Started, recordService)
        {
            this._core = core;
            this._balance = balance;
            this._recordService = recordService;
            this._stepsList = stepsList;
        }

        /// <summary>
        /// Gets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public override IEnumerable<IChecklistItem> Checklist
        {
            // Stays null until OnReset has run, so reading the checklist before a reset yields
            // null.
            get { return this._items; }
        }

        /// <summary>
        /// Gets the checklist options.
        /// </summary>
        /// <value>The checklist options.</value>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            // No answer options are offered; the items are confirmations only.
            get { return new IChecklistItemOption[0]; }
        }

        /// <summary>
        /// Called when [reset].
        /// </summary>
        protected override void OnReset()
        {
            // The items are taken before base.OnReset runs, so any base reset logic that reads
            // Checklist sees the fresh list.
            this._items = this._stepsList.Checklist;
            base.OnReset();
        }

        /// <summary>
        /// Raises the <see cref="E:Started" /> event.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        protected override async Task OnStartAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The mode is read first so that the switch to user mode is only requested when
                // the balance is in another mode.
                var mode = await this._balance.GetBalanceModeAsync(cancellationToken);
                if (mode != BalanceMode.User)
                {
                    await this._balance.SetBalanceModeAsync(BalanceMode.User, cancellationToken, true);
                }
            }
            catch (Exception)
            {
                // continue
            }

            try
            {
                // Runs after the mode switch, because the mode can only be changed while
                // connected.
                await this._core.DisconnectAsync(cancellationToken);
            }
            catch (Exception)
            {
                // continue
            }
        }

        /// <summary>
        /// Creates the record.
        /// </summary>
        protected override void CreateRecord()
        {
            // The record is identified by this type's full name.
            this._recordService.StartRecord(this.GetType().FullName);

            // Written in order: the title, one row per checklist item, the results title, then the
            // remarks.
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Balance:FinalStepsTitle" });
            AppendChecklistTable(formattedResult);

            formattedResult.AppendTitle(new Title { Key = "Base:Results" });
            AppendRemarks(formattedResult);

            this._recordService.AppendPart(formattedResult);

            this._recordService.FinishRecord();
        }

        /// <summary>
        /// Appends the checklist table.
        /// </summary>
        /// <param name="formattedResult">The formatted result.</param>
        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in this.Checklist)
            {
                // Only the text key is written, with no per-item result, because these items have
                // no options.
                formattedResult.AppendParameter(new ChecklistSingleColumnParameter { Key = item.TextKey });
            }
        }

        /// <summary>
        /// Appends the remarks.
        /// </summary>
        /// <param name="formattedResult">The formatted result.</param>
        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            // The result is always recorded as performed, whatever the item states are.
            formattedResult.AppendParameter(
                new TranslatableParameter
                {
                    Key = "CommonBaseClasses:Performed",
                    Value = "CommonBaseClasses:Yes"
                });

            formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = this.Remark });
        }
    }
}
