/*
 * Runs a dryer-unit fan test as a checklist activity in which the user records one pass, fail or
 * not-available result. Initialization requires a connected core. Activation powers the balance on
 * and switches parameter control off. The three public fan methods send speeds 0, 500 or 1000, and
 * each one stores the command in CurrentTask using the activity's cancellation token. Reset builds
 * the single checklist item on its first call and afterwards only unchecks its options. The
 * formatted result lists each item's checked option followed by the remark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.FanTest
{
    public class FanTestActivity : ChecklistActivity
    {
        /// <summary>
        /// Holds the balance cast to the concrete moisture-analyzer type by the constructor; that
        /// cast is unchecked, so any other IBalance implementation throws InvalidCastException
        /// there.
        /// </summary>
        private readonly MoistureAnalyzer.Balance _balance;
        private readonly ICore _core;

        /// <summary>
        /// Stays null until the first OnReset, so Checklist returns null before a reset has run.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name
        {
            get { return MoistureAnalyzerText.FanTestActivityTitle; }
        }

        public override IEnumerable <IChecklistItem> Checklist
        {
            get {return this._items; }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Builds new option instances on every call, so checking an option in the item never
        /// affects the set returned by ChecklistOptions.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable},
            };
        }

        public FanTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, ICore core)
            : base(ChecklistActivityState.Started, recordService)
        {
            if (balance == null)
                throw new ArgumentNullException("balance");
            if (core == null)
                throw new ArgumentNullException("core");

            this._balance = (MoistureAnalyzer.Balance) balance;
            this._core = core;
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Throws before base initialization runs, so an activity without a connected core
            // never gets initialized.
            if(this._core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            return base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Any exception from switching on is caught and ignored, so parameter control and base
            // activation still run.
            try
            {
                await this._balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
            }

            this._balance.SwitchParameterControlOff(cancellationToken);
            await base.OnActivateAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            // The stop command is started but not awaited, so base deactivation runs while it may
            // still be pending.
            this.TurnOffFan();
            base.OnDeactivate();
        }

        public Task TurnOffFan()
        {
            // Each fan method replaces CurrentTask, so only the most recent fan command is kept
            // there.
            this.CurrentTask = this._balance.SetFanSpeed(0, this.CancellationTokenSource.Token);
            return this.CurrentTask;
        }

        public Task TurnHalfPowerFan()
        {
            this.CurrentTask = this._balance.SetFanSpeed(500, this.CancellationTokenSource.Token);
            return this.CurrentTask;
        }

        public Task TurnFullPowerFan()
        {
            this.CurrentTask = this._balance.SetFanSpeed(1000, this.CancellationTokenSource.Token);
            return this.CurrentTask;
        }

        protected override void OnReset()
        {
            // Sends a stop only when CurrentTask is set, so the first reset before any command
            // sends nothing to the balance.
            if (this.CurrentTask != null)
                this.TurnOffFan();

            // The first reset creates the item; later resets keep the same item instances and only
            // clear their checks.
            if (this._items == null)
            {
                this._items = new ChecklistItem[]
                {
                    new ChecklistItem("A)", "FanTestResult", "MoistureAnalyzer:FanTestResult", CreateOptions(), isEditable: true)
                };
            }
            else
            {
                foreach (var checklistEntry in this._items)
                    foreach (var option in checklistEntry.Options)
                        option.IsChecked = false;
            }

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in this.Checklist)
            {
                // Items without options are skipped. First throws InvalidOperationException if an
                // item with options has none checked.
                if (item.Options.Any())
                {
                    formattedResult.AppendParameter(new TranslatableParameter
                    {
                        Key = item.TextKey,
                        Value = item.Options.First(option => option.IsChecked).NameKey
                    });
                }
            }
        }

        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            // Writes the free-text remark under the fixed remarks key as a plain, untranslated
            // parameter.
            formattedResult.AppendParameter(new Parameter
            {
                Key = "Base:RemarksTitle",
                Value = this.Remark
            });
        }
    }
}
