/*
 * Runs a checklist of five terminal tests against a connected core and records their results. The
 * constructor builds the items in a fixed order. RunTest sends one item to the matching
 * TerminalTest method and turns its outcome or exception into an item status and an activity
 * state. Finish and Repeat write the current statuses into a record through the record service.
 * Reset, Repeat, Finish and RunTest only proceed from Initialized, TestNotSupported or
 * ReadyToFinish. RunTest holds RunningTest while a test is in flight.
 */
namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Activity;
    using Connector;
    using PRIRONOR.Lars3.Record;
    using Sics;
    using Style.Controls;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Activity for running terminal tests.
    /// </summary>
    public class TerminalTestActivity : BaseActivity
    {
        private readonly TerminalTest _test;
        private readonly IRecordService _recordService;
        private readonly ICore _core;
        /// <summary>
        /// Backing field for State, so the setter can raise a property change only when the value
        /// actually differs.
        /// </summary>
        private ActivityState _state;

        public override string Name => Properties.MoistureAnalyzerText.TerminalTestTitle;

        public IList<TestItem> Items { get; }

        public ActivityState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged();
                }
            }
        }

        public TerminalTestActivity(TerminalTest test, IRecordService recordService, ICore core)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));

            _test = test;
            _recordService = recordService;
            _core = core;
            // The order matters because FinishRecord reads Items[0] to Items[4] by position and
            // labels them touch adjustment, buzzer, screen, backlight and mass storage. Reordering
            // this list would mislabel the record.
            Items = new List<TestItem>{
                new TestItem(Properties.MoistureAnalyzerText.TouchAdjustment, TestType.TouchAdjustment),
                new TestItem(Properties.MoistureAnalyzerText.BuzzerTest, TestType.BuzzerTest),
                new TestItem(Properties.MoistureAnalyzerText.ScreenTest, TestType.ScreenTest),
                new TestItem(Properties.MoistureAnalyzerText.BacklightTest, TestType.BacklightTest),
                new TestItem(Properties.MoistureAnalyzerText.MassStorageDevice, TestType.MassStorageDevice),
            };
        }

        protected override Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Initialization only proceeds in the Connected core state; every other
            // state throws ConnectionRequiredException.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return base.OnInitializeAsync(cancellationToken);
        }

        public void Reset()
        {
            // Unlike Repeat, Reset clears the statuses without writing any record, so the results
            // of the round are discarded.
            if (State != ActivityState.Initialized && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
                throw new InvalidOperationException();

            foreach (var item in Items)
            {
                item.Status = ItemStatus.NotRun;
            }
        }

        public void Repeat()
        {
            if (State != ActivityState.Initialized && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            // The current statuses are recorded before they are cleared, so the finished round is
            // saved as a record and a fresh round then starts.
            _recordService.StartRecord(GetType().FullName);
            FinishRecord();

            foreach (var item in Items)
            {
                item.Status = ItemStatus.NotRun;
            }
        }

        public void Finish()
        {
            if (State != ActivityState.Initialized && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
                throw new InvalidOperationException();

            // Fail takes precedence over NotRun. For example, statuses Pass, Fail, NotRun, Pass,
            // Pass give Failed. Pass, Pass, NotRun, Pass, Pass give NotAvailable. Only five Pass
            // statuses give Passed.
            if (Items.Any(item => item.Status == ItemStatus.Fail))
            {
                Result = ExecutorResult.Failed;
            }
            else if (Items.Any(item => item.Status == ItemStatus.NotRun))
            {
                Result = ExecutorResult.NotAvailable;
            }
            else
            {
                Result = ExecutorResult.Passed;
            }

            // The record is written after Result is set and before RaiseCompleted, so listeners of
            // completion see a finished record.
            _recordService.StartRecord(GetType().FullName);
            FinishRecord();

            RaiseCompleted();
        }

        /// <summary>
        /// True once any item holds Pass or Fail. Reset and Repeat make it false again by returning
        /// every item to NotRun.
        /// </summary>
        public override bool HasUnsavedData => Items.Any(i => i.Status != ItemStatus.NotRun);

        /// <summary>
        /// Runs one test.
        /// </summary>
        /// <param name="item">The item.</param>
        public async Task RunTest(TestItem item)
        {
            // Only Initialized, TestNotSupported and ReadyToFinish allow a run. Because the state
            // becomes RunningTest below, a second call while a test is running throws.
            if (State != ActivityState.Initialized && State != ActivityState.TestNotSupported && State != ActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            State = ActivityState.RunningTest;
            try
            {
                // The default arm throws inside the try block. The general catch below therefore
                // marks the item Fail, sets ReadyToFinish and rethrows.
                switch (item.Type)
                {
                    case TestType.BacklightTest:
                        await _test.RunBacklightTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.ScreenTest:
                        await _test.RunScreenTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.BuzzerTest:
                        await _test.RunBuzzerTestAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.MassStorageDevice:
                        await _test.RunMassStorageDeviceAsync(CancellationTokenSource.Token);
                        break;

                    case TestType.TouchAdjustment:
                        await _test.RunTouchAdjustmentAsync(CancellationTokenSource.Token);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Reached only when the awaited test completes without throwing.
                item.Status = ItemStatus.Pass;
            }
            catch (SyntaxErrorException)
            {
                // An unsupported test leaves the item NotRun and sets TestNotSupported. It returns
                // early, so the final ReadyToFinish assignment is skipped, and the caller sees no
                // exception.
                item.Status = ItemStatus.NotRun;
                State = ActivityState.TestNotSupported;
                return;
            }
            catch (CommandFailedException e)
            {
                // When the second response data field is "1", the item stays NotRun, the state
                // becomes ReadyToFinish and no exception reaches the caller. Any other value marks
                // the item Fail and falls through to the final ReadyToFinish assignment.
                if (e.Response.Data[1] == "1")
                {
                    item.Status = ItemStatus.NotRun;
                    State = ActivityState.ReadyToFinish;
                    return;
                }
                item.Status = ItemStatus.Fail;
            }
            catch (ConnectorException)
            {
                // The state is moved off RunningTest before rethrowing, so the activity accepts
                // further actions after the caller handles the connection error.
                item.Status = ItemStatus.NotRun;
                State = ActivityState.ReadyToFinish;
                throw;
            }
            catch (Exception)
            {
                // Any other failure, including an OperationCanceledException raised by a test,
                // marks the item Fail. The state leaves RunningTest, and the exception is
                // rethrown.
                item.Status = ItemStatus.Fail;
                State = ActivityState.ReadyToFinish;
                throw;
            }

            // Reached after a passing test or after a CommandFailedException whose second data
            // field is not "1".
            State = ActivityState.ReadyToFinish;
        }

        /// <summary>
        /// Builds a result part with one title and one fixed-width parameter per item, then appends
        /// it and finishes the record. A record must already have been started, as Repeat and
        /// Finish do just before calling this.
        /// </summary>
        private void FinishRecord()
        {
            var record = new FormattedResult();
            record.AppendTitle(new Title
            {
                Key = "Base:Results"
            });
            record.AppendParameter(new ParameterWithFixedWidth
            {
                Key="MoistureAnalyzer:TouchAdjustment",
                Value = ItemStatusToString(Items[0].Status)
            });
            record.AppendParameter(new ParameterWithFixedWidth
            {
                Key = "MoistureAnalyzer:BuzzerTest",
                Value = ItemStatusToString(Items[1].Status)
            });
            record.AppendParameter(new ParameterWithFixedWidth
            {
                Key = "MoistureAnalyzer:ScreenTest",
                Value = ItemStatusToString(Items[2].Status)
            });
            record.AppendParameter(new ParameterWithFixedWidth
            {
                Key = "MoistureAnalyzer:BacklightTest",
                Value = ItemStatusToString(Items[3].Status)
            });
            record.AppendParameter(new ParameterWithFixedWidth
            {
                Key = "MoistureAnalyzer:MassStorageDevice",
                Value = ItemStatusToString(Items[4].Status)
            });
            _recordService.AppendPart(record);
            _recordService.FinishRecord();
        }

        /// <summary>
        /// Turns an item status into the localized text shown in the record, with NotRun shown as
        /// the N/A text.
        /// </summary>
        private string ItemStatusToString(ItemStatus itemStatus)
        {
            switch (itemStatus)
            {
                case ItemStatus.Pass:
                    return PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultPass;

                case ItemStatus.Fail:
                    return PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultFail;

                case ItemStatus.NotRun:
                    return PRIRONOR.Lars3.Balance.Properties.Text.NA;

                default:
                    // Any status outside Pass, Fail and NotRun throws, which would abort
                    // FinishRecord before the record is appended.
                    throw new ArgumentOutOfRangeException(nameof(itemStatus), itemStatus, null);
            }
        }
    }
}
