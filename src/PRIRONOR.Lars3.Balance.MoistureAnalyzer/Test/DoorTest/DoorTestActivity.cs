/*
 * Runs a checklist test of a moisture analyzer's side draft-shield door, where an operator opens
 * and closes the door and records one pass, fail or N.A. verdict plus a remark. Initialization
 * throws unless the core is connected. Each door move is stored in CurrentTask and uses the
 * activity's cancellation token, so cancelling and finishing both close the door. The checklist
 * item is built only in OnReset, and the chosen options and remark are written to the formatted
 * result.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Test.DoorTest
{
    public class DoorTestActivity : ChecklistActivity
    {
        private readonly ICore _core;
        private readonly IDraftShieldDoors _draftShieldDoors;

        private ChecklistItem[] _items;

        public override string Name => MoistureAnalyzerText.DoorTestActivityTitle;

        public override System.Collections.Generic.IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        public override System.Collections.Generic.IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Builds a new array on every call, so the item made in OnReset and each read of
        /// ChecklistOptions get their own option objects.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable}
            };
        }

        /// <summary>
        /// The base activity starts in the Started state, and both device dependencies are required
        /// up front.
        /// </summary>
        public DoorTestActivity(IRecordService recordService, ICore core,
            IDraftShieldDoors draftShieldDoors)
            : base(ChecklistActivityState.Started, recordService)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (draftShieldDoors == null)
            {
                throw new ArgumentNullException(nameof(draftShieldDoors));
            }

            _core = core;
            _draftShieldDoors = draftShieldDoors;
        }

        /// <summary>
        /// Door moves need a connected device, so initialization fails unless the core is Connected.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return base.OnInitializeAsync(cancellationToken);
        }

        protected override Task OnCancelAsync()
        {
            // The close is started but not awaited here; base cancellation continues while the
            // door moves.
            CloseDoor();
            return base.OnCancelAsync();
        }

        public Task OpenDoor()
        {
            // Replacing CurrentTask means Finish waits on whichever door move was started last.
            CurrentTask = _draftShieldDoors.Open(DraftShieldDoor.Side, CancellationTokenSource.Token);
            return CurrentTask;
        }

        public Task CloseDoor()
        {
            CurrentTask = _draftShieldDoors.Close(DraftShieldDoor.Side, CancellationTokenSource.Token);
            return CurrentTask;
        }

        protected override void OnReset()
        {
            // Rebuilt on every reset, which throws away any option checked earlier; until the
            // first reset, Checklist returns null.
            _items = new[]
            {
                new ChecklistItem("A)", "DoorTestResult", "MoistureAnalyzer:DoorTestResult", CreateOptions(), true)
            };

            base.OnReset();
        }

        public override async Task Finish()
        {
            // The door is closed and awaited before base.Finish, and any close failure is
            // swallowed so that base.Finish still runs.
            try
            {
                CloseDoor();
                await CurrentTask;
            }
            catch (Exception)
            {
                //Ignore, no need to spam with many error messages.
            }
            await base.Finish();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in Checklist)
            {
                // Items without options are skipped, and First throws if an item has options but
                // none is checked.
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
            formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
        }
    }
}
