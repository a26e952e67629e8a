/*
 * OnActivateAsync builds Items from the connected model name and the draft-shield check. RunTest
 * sends one item's test through TerminalTest and maps the outcome to that item's status and the
 * activity State. Finish and Repeat both write the current statuses to the record service through
 * FinishRecord. Items is assigned only on activation, so Reset, Repeat, Finish and HasUnsavedData
 * need an activated activity.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest
{
    using Activity;
    using MarcoPolo.Properties;
    using PRIRONOR.Lars3.Record;
    using Style.Controls;
    using Sics;
    using Sics.Balance;
    using Style;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Offers the terminal tests the balance supports, runs one at a time and records the results.
    /// The public actions are allowed only in WaitingForStart, TestNotSupported or ReadyToFinish.
    /// </summary>
    public class TerminalTestActivity : BaseActivity
    {
        private readonly TerminalTest _test;
        private readonly IRecordService _recordService;
        private readonly ICore _core;
        private readonly I14Reader _i14Reader;
        /// <summary>
        /// Used only for the draft-shield check in OnActivateAsync.
        /// </summary>
        private Sics.ISicsClient _sicsClient;

        private ActivityState _state;

        public override string Name
        {
            get
            {
                return MarcoPoloText.TerminalTestTitle;
            }
        }

        public IList<TestItem> Items { get; set; }

        public ActivityState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Assigning the current value again raises no PropertyChanged.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Only core is checked for null here.
        /// </summary>
        public TerminalTestActivity(TerminalTest test, IRecordService recordService, ICore core, I14Reader i14Reader, ISicsClient sicsClient)
        {
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }
            _i14Reader = i14Reader;
            _test = test;
            _recordService = recordService;
            _core = core;
            _sicsClient = sicsClient;
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation repeats the connection check from OnInitializeAsync, throwing
            // ConnectionRequiredException before any item is built.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            var items = new List<TestItem>();

            items.Add(new TestItem(MarcoPoloText.BrightnessTest, TestType.BrightnessTest));
            items.Add(new TestItem(MarcoPoloText.TouchAndDisplayTest, TestType.TouchAndDisplayTest));
            items.Add(new TestItem(MarcoPoloText.SoundTest, TestType.SoundTest));
            
            // Status light test is only for MX balances.
            if (_core.Connection.DeviceIdentification.ModelName.Contains("MX"))
            {
                // string.Contains is an ordinal, case-sensitive match, so the model name needs an
                // uppercase "MX" for this item.
                items.Add(new TestItem(MarcoPoloText.StatusLightTest, TestType.StatusLightTest));
            }

            // If this check throws, Items keeps its previous value, because the new list is
            // assigned only at the end.
            if (await _i14Reader.HasJunoDraftShield(_sicsClient, cancellationToken))
            {
                items.Add(new TestItem(MarcoPoloText.BacklitTest, TestType.BacklitTest));
            }

            Items = items;
        }

        /// <summary>
        /// Clears the statuses without writing a record or changing State.
        /// </summary>
        public void Reset()
        {
            if (State != ActivityState.WaitingForStart && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            foreach (var item in Items)
            {
                item.Status = ItemStatus.NotStarted;
            }
        }
        public void Repeat()
        {
            if (State != ActivityState.WaitingForStart && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            // The record is written before the statuses are cleared, because FinishRecord reads
            // Items at that moment and must capture the run being repeated.
            _recordService.StartRecord(GetType().FullName);
            FinishRecord();
            foreach (var item in Items)
            {
                item.Status = ItemStatus.NotStarted;
            }
        }

        public void Finish()
        {
            if (State != ActivityState.WaitingForStart && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            // Any failure gives Failed. Otherwise any pass gives Passed, else NotAvailable. For
            // example, Passed, NotStarted, NotStarted gives Passed.
            if (Items.Any(item => item.Status == ItemStatus.Failed))
            {
                Result = ExecutorResult.Failed;
            }
            else if (Items.Any(item => item.Status == ItemStatus.Passed))
            {
                Result = ExecutorResult.Passed;
            }
            else
            {
                Result = ExecutorResult.NotAvailable;
            }

            // Result is set before the record is written and before RaiseCompleted notifies
            // listeners.
            _recordService.StartRecord(GetType().FullName);
            FinishRecord();

            RaiseCompleted();
        }

        public override bool HasUnsavedData
        {
            get
            {
                // True once any item has passed or failed; Reset and Repeat make it false again.
                return Items.Any(i => i.Status != ItemStatus.NotStarted);
            }
        }

        public async Task RunTest(TestItem item)
        {
            if (State != ActivityState.WaitingForStart && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            // RunningTest makes the state checks in RunTest, Reset, Repeat and Finish throw until
            // one of the branches below sets an allowed state again.
            State = ActivityState.RunningTest;

            try
            {
                switch (item.Type)
                {
                    case TestType.BrightnessTest:
                        // RunTest takes no token; each command uses the token of the activity's
                        // CancellationTokenSource.
                        await _test.RunBrightnessTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.TouchAndDisplayTest:
                        await _test.RunTouchAndDisplayTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.SoundTest:
                        await _test.RunSoundTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.KeyLedTest:
                        await _test.RunKeyLedTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.StatusLightTest:
                        await _test.RunStatusLightTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.BacklitTest:
                        await _test.RunBackLitTestAsync(CancellationTokenSource.Token);
                        break;

                    default:
                        // This exception is caught by the general handler below, which marks the
                        // item Failed and rethrows.
                        throw new ArgumentOutOfRangeException();
                }

                item.Status = ItemStatus.Passed;
            }
            catch (SyntaxErrorException)
            {
                // Command is not supported
                item.Status = ItemStatus.NotStarted;
                // Returning here skips the final ReadyToFinish assignment, so TestNotSupported
                // remains the state.
                State = ActivityState.TestNotSupported;
                return;
            }
            catch (CommandFailedException e)
            {
                // A second response field of "1" leaves the item NotStarted, and any other value
                // marks it Failed. Either way State then becomes ReadyToFinish and nothing is
                // rethrown.
                if (e.Response.Data[1] == "1")
                {
                    item.Status = ItemStatus.NotStarted;
                }
                else
                {
                    item.Status = ItemStatus.Failed;
                }
            }
            catch (Connector.ConnectorException)
            {
                // Connection loss resets the item and allows finishing before the exception is
                // rethrown to the caller.
                item.Status = ItemStatus.NotStarted;
                State = ActivityState.ReadyToFinish;

                throw;
            }
            catch (Exception)
            {
                // Any other error counts as a failure, and the state is still set to allow
                // finishing before the rethrow.
                item.Status = ItemStatus.Failed;
                State = ActivityState.ReadyToFinish;

                throw;
            }

            State = ActivityState.ReadyToFinish;
        }
        /// <summary>
        /// Needs a record opened by StartRecord, which Repeat and Finish call right before this.
        /// Each item becomes one fixed-width row of its label and localized status.
        /// </summary>
        private void FinishRecord()
        {
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Base:Results" });
            foreach (var item in Items)
            {
                formattedResult.AppendParameter(new ParameterWithFixedWidth { Key = item.Label, Value = ItemStatusToString(item.Status) });
            }

            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
        }
        private string ItemStatusToString(ItemStatus itemStatus)
        {
            switch (itemStatus)
            {
                case ItemStatus.Passed:
                    return PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultPass;
                case ItemStatus.Failed:
                    return PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultFail;
                case ItemStatus.NotStarted:
                    return PRIRONOR.Lars3.Balance.Properties.Text.NA;
                default:
                    // Any status other than the three handled ones throws, which stops
                    // FinishRecord before AppendPart runs.
                    throw new ArgumentOutOfRangeException("itemStatus", itemStatus, null);
            }
        }
    }
}
