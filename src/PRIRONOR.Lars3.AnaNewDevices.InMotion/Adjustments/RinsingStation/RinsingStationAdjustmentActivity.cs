/*
 * Runs the rinsing station adjustment on an InMotion instrument as a checklist activity, tracked
 * by a state property that every step updates. Proceed is the main path: from NotActive or
 * ReadyState it starts the adjustment, from DoAdjustStepState it saves, and from any other state
 * it resets the mechanics and finishes. Start, save, step and reset-adjustment calls all go
 * through DoFunctionAsync, which runs one instrument method via ExecuteMethod on the thread pool
 * and moves to an end or failed state. Nonzero device error codes go into ErrorList and
 * DeviceMessage, and CreateRecord writes the software version, remarks and that list. Activation
 * requires a Connected core.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using inMotionService;
using ChecklistActivityState = PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityState;
using checklist = PRIRONOR.Lars3.Activity.Checklist;
using InMotionMethods = PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor.InMotionMethods;


namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RinsingStation
{
 
    /// <summary>
    ///  Это Activity для процесса регулировки станции промывки в приборе InMotion
    /// </summary>
    public class RinsingStationAdjustmentActivity : ChecklistActivity
    {
        /// <summary>
        /// Used only in OnActivateAsync, to refuse activation unless the connection state is
        /// Connected.
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// Backing field for ActRinsingStationAdjustmentState; write it through the property so
        /// PropertyChanged fires and the view model refreshes.
        /// </summary>
        private RinsingStationAdjustmentState _actRinsingStationAdjustmentState;

        /// <summary>
        /// Это интерфейс ошибки
        /// </summary>
        private IInMotionTestError ErrorData;

        /// <summary>
        /// Kept separately from the base class so CreateRecord can start, fill and finish the
        /// record.
        /// </summary>
        private IRecordService _recordService;
        /// <summary>
        /// Assigned only in OnReset; Checklist hands out this array directly.
        /// </summary>
        private ChecklistItem[] _items;
        readonly IInMotionCommunication _inMotionCommunication;
        /// <summary>
        /// Read only by CreateRecord, for the software-version row.
        /// </summary>
        private inMotionService.InMotionInstrumentInfo _instrumentInfo;

        /// <summary>
        /// Each read builds a new option array, so a change to IsChecked on one set of options does
        /// not carry over to the next read.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Эта переопределенная строка имени 
        /// </summary>
        public override string Name => InMotionText.RinsingStationAdjustmentTitle;

        /// <summary>
        /// Это переопределение для чеклиста ChecklistItems 
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Создание Chechlist - опций
        /// </summary>
        private static ChecklistItemOption[] CreateOptions()
        {
            // Pass, Fail and NA map to Passed, Failed and NotAvailable; only NA starts checked.
            return new[]
            {
                new ChecklistItemOption()
                {
                    Name = Balance.Properties.Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption()
                {
                    Name = Balance.Properties.Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = Balance.Properties.Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true
                }
            };
        }

        /// <summary>
        /// Set by DoFunctionAsync when the device returns a nonzero error code; the view model
        /// shows it in the failed-state instruction.
        /// </summary>
        private string _deviceMessage;

        /// <summary>
        /// Это сообщение об ошибке
        /// </summary>
        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                // Notifies the view model, whose handler re-raises all of its own properties and
                // command states.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Это свойство текущего состояния процесса адъюстировки
        /// </summary>
        public RinsingStationAdjustmentState ActRinsingStationAdjustmentState
        {
            get => _actRinsingStationAdjustmentState;

            // Only the activity changes the state; the UI reads it and reacts.
            private set
            {
                _actRinsingStationAdjustmentState = value;
                // Each change re-evaluates the view model's Instruction, ProceedLabel and every
                // CanExecute, so button enablement follows this value.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Это член обязательных данных
        /// </summary>
        public ObservableCollection<IInMotionTestStepResult> ResultsList =
            new ObservableCollection<IInMotionTestStepResult>();

        /// <summary>
        /// AddToErrorList appends one entry for each nonzero device error; CreateRecord writes one
        /// table row per entry.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// Это метод Proceed
        /// </summary>
        public async Task Proceed()
        {
            // Proceed has three meanings: start when NotActive or Ready, save when stepping,
            // otherwise reset the mechanics and finish.
            if (ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.NotActive ||
                ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyState)
            {
                // Succeeds into DoAdjustStepState, or ends in
                // StartRinsingStationAdjustmentFailedState.
                await StartRinsingStationAdjustmentAsync();
            }
            else
            {
                if (ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.DoAdjustStepState)
                {
                    // A successful save ends in ReadyToFinishState, and DoFunctionAsync then
                    // finishes the activity itself; the return avoids a second Finish here.
                    await SaveRinsingStationAdjustmentAsync();
                    return;
                }
                else
                {
                    // Reached from the failed states and any other state. ResetMechanicsAsync
                    // swallows its own exceptions, so the finish below still runs.
                    await ResetMechanicsAsync();
                }

                // The checklist state must be ReadyToFinish before Finish is called.
                State = ChecklistActivityState.ReadyToFinish;
                await Finish();
            }
        }

        /// <summary>
        /// Rebuilds both checklist items on every reset, each with its own fresh option set, before
        /// the base reset runs.
        /// </summary>
        protected override void OnReset()
        {
            var list = new List<ChecklistItem>();
            list.Add(new ChecklistItem(
                "Opposit",
                "OppositePosTest",
                "InMotion:OppositePositionTestResult",
                CreateOptions()));
            list.Add(new ChecklistItem(
                "LastPos",
                "LastPosTest",
                "InMotion:LastPositionTestResult",
                CreateOptions()));

            // Checklist exposes this array.
            _items = list.ToArray();

            base.OnReset();
        }

        /// <summary>
        /// The base activity starts in the Started checklist state.
        /// </summary>
        public RinsingStationAdjustmentActivity(IRecordService recordService, ICore core,
            IInMotionCommunication inMotionCommunication) :
            base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }


        /// <summary>
        /// Это асинхронный метод для отмены действия регулировки
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            // Mechanics are reset before the base cancel. ResetMechanicsAsync catches every
            // exception, so the base cancel is still reached.
            await ResetMechanicsAsync();

            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            try
            {
                // If this call fails the exception is swallowed and _instrumentInfo stays null,
                // which CreateRecord later reads.
                _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }

            // Base initialization runs whether or not the instrument info call succeeded.
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation fails with ConnectionRequiredException unless the core reports Connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Это закрытая асинхронная задача функции 
        /// </summary>
        private async Task DoFunctionAsync(RinsingStationAdjustmentState state, string errorText,
            InMotionMethods method, RinsingStationAdjustmentState errorState, RinsingStationAdjustmentState endState)
        {
            // The in-progress state is set first, so the UI shows the wait instruction. While the
            // call runs, CanProceed and CanMove are false, because none of the in-progress states
            // are in their lists.
            ActRinsingStationAdjustmentState = state;
            // errorCode 0 means success; if the call throws in the first two groups the error
            // state is set instead.
            var inMotionError = new InMotionError() {errorCode = 0};
            // Methods are grouped by the result type ExecuteMethod returns for them: a bare
            // InMotionError, an InMotionRinsingStationAdjRes, or a
            // FinalInspectionMotorAdjustmentResults.
            switch (method)
            {
                case InMotionMethods.ResetMechanics:
                case InMotionMethods.StartPxRinsingStationAdjustment:
                case InMotionMethods.ResetPxRinsingStationAdjustment:
                    try
                    {
                        // Each method returns a different result type; the cast must match the
                        // method, and a wrong cast is caught and treated as a failure.
                        var inMotionResult = (InMotionError) await ExecuteMethod(method);
                        inMotionError = inMotionResult;
                    }
                    catch (Exception)
                    {
                        ActRinsingStationAdjustmentState = errorState;
                        return;
                    }

                    break;

                // The save result wraps its error in an error field.
                case InMotionMethods.SavePxRinsingStationAdjustment:
                    
                    try
                    {
                        var inMotionResult = (InMotionRinsingStationAdjRes) await ExecuteMethod(method);
                        inMotionError = inMotionResult.error;
                    }
                    catch (Exception)
                    {
                        ActRinsingStationAdjustmentState = errorState;
                        return;
                    }

                    
                    break;
                
                // If a step call throws, the state returns to ReadyState instead of errorState, so
                // Proceed then starts a new adjustment.
                case InMotionMethods.PxRinsingStationArmAdjustmentStepIn:
                case InMotionMethods.PxRinsingStationArmAdjustmentStepOut:
                    
                    try
                    {
                        var inMotionResult = (FinalInspectionMotorAdjustmentResults) await ExecuteMethod(method);
                        inMotionError = inMotionResult.error;
                    }
                    catch (Exception)
                    {
                        ActRinsingStationAdjustmentState = RinsingStationAdjustmentState.ReadyState;
                        return;
                    }

                    
                    break;

                // For any other method the in-progress state stays set and nothing is recorded.
                default:
                    return;
            }

            // Zero codes are ignored there, so only failures are listed. Callers here pass an
            // empty label, which leaves the first record column empty.
            AddToErrorList(errorText, inMotionError);

            // Example: StepIn with code 0 ends in DoAdjustStepState and nothing more; Save with
            // code 0 ends in ReadyToFinishState, sets ReadyToFinish and finishes.
            if (inMotionError.errorCode == 0)
            {
                ActRinsingStationAdjustmentState = endState;
                if (ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyToFinishState)
                {
                    State = ChecklistActivityState.ReadyToFinish;
                    await Finish();
                }
            }
            else
            {
                // Message and detail are joined by one space. The failed state makes the view
                // model show this text.
                DeviceMessage = inMotionError.errorMessage + " " + inMotionError.errorDetail;
                ActRinsingStationAdjustmentState = errorState;
            }
        }

        /// <summary>
        /// Это закрытая асинхронная задача запуска регулировки
        /// </summary>
        private async Task StartRinsingStationAdjustmentAsync()
        {
            // On success the user can step the arm, because the state is then DoAdjustStepState.
            await DoFunctionAsync(RinsingStationAdjustmentState.StartRinsingStationAdjustmentState, "",
                InMotionMethods.StartPxRinsingStationAdjustment,
                RinsingStationAdjustmentState.StartRinsingStationAdjustmentFailedState,
                RinsingStationAdjustmentState.DoAdjustStepState);
        }

        /// <summary>
        /// Это закрытая асинхронная задача сохранения регулировки
        /// </summary>
        private async Task SaveRinsingStationAdjustmentAsync()
        {
            // ReadyToFinishState as the end state makes DoFunctionAsync finish the activity after
            // a successful save.
            await DoFunctionAsync(RinsingStationAdjustmentState.SaveRinsingStationAdjustmentState, "",
                InMotionMethods.SavePxRinsingStationAdjustment,
                RinsingStationAdjustmentState.SaveRinsingStationAdjustmentFailedState,
                RinsingStationAdjustmentState.ReadyToFinishState);
        }

        /// <summary>
        /// Эта асинхронная задача предназначена для шага регулировки в
        /// </summary>
        public async Task RinsingStationAdjustmentStepIn()
        {
            // Both step directions end in DoAdjustStepState, so the arm can be stepped repeatedly
            // before saving.
            await DoFunctionAsync(RinsingStationAdjustmentState.MoveDeviceState, "",
                InMotionMethods.PxRinsingStationArmAdjustmentStepIn,
                RinsingStationAdjustmentState.MoveDeviceFailedSate,
                RinsingStationAdjustmentState.DoAdjustStepState);
        }

        /// <summary>
        /// Эта асинхронная задача предназначена для шага регулировки наружу
        /// </summary>
        public async Task RinsingStationAdjustmentStepOut()
        {
            // Same states as StepIn; only the instrument method differs.
            await DoFunctionAsync(RinsingStationAdjustmentState.MoveDeviceState, "",
                InMotionMethods.PxRinsingStationArmAdjustmentStepOut,
                RinsingStationAdjustmentState.MoveDeviceFailedSate,
                RinsingStationAdjustmentState.DoAdjustStepState);
        }

        /// <summary>
        /// Это асинхронная задача сброса механики
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            // Bypasses DoFunctionAsync. Any exception, including a failed result cast, is
            // swallowed and leaves the state at ResetMechanicsState.
            try
            {
                ActRinsingStationAdjustmentState = RinsingStationAdjustmentState.ResetMechanicsState;
                var resetMechanicsError = InMotionText.ResetMechanics;

                var inMotionResult = (InMotionError) await ExecuteMethod(InMotionMethods.ResetMechanics);
                // The entry is labelled with the ResetMechanics text; a nonzero code is recorded,
                // but the state below still becomes ReadyState.
                AddToErrorList(resetMechanicsError, inMotionResult);

                ActRinsingStationAdjustmentState = RinsingStationAdjustmentState.ReadyState;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Это асинхронная задача сброса регулировки
        /// </summary>
        public async Task ResetRinsingStationAdjustmentAsync()
        {
            try
            {
                // Success returns to ReadyState and a device error goes to
                // ResetRinsingStationAdjustmentFailedSate. The outer catch absorbs anything
                // DoFunctionAsync itself throws.
                await DoFunctionAsync(RinsingStationAdjustmentState.ResetRinsingStationAdjustmentSate, "",
                    InMotionMethods.ResetPxRinsingStationAdjustment,
                    RinsingStationAdjustmentState.ResetRinsingStationAdjustmentFailedSate,
                    RinsingStationAdjustmentState.ReadyState);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Это закрытая асинхронная задача выполнения метода InMotion 
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            // Runs on the thread pool, tied to the activity's CancellationTokenSource. If that
            // token is already cancelled, Task.Run yields a cancelled task, and the caller's catch
            // treats the exception as a failure.
            return await Task.Run(async () =>
            {
                // Each call gets a new executor for the one method.
                var executor =
                    new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource);
                // The result is returned as object; callers cast it to the type of their method's
                // group.
                return await executor.Execute(0);
            }, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Это закрытый метод для добавления данных ошибки в ErrorList
        /// </summary>
        ///  <param name="test">Это режим тестирования</param>
        ///  <param name="error">Это интерфейс ошибки</param>
        private void AddToErrorList(string test, InMotionError error)
        {
            // Code 0 means success and adds nothing.
            if (error.errorCode == 0)
            {
                return;
            }

            // A new instance on every call, so entries already in ErrorList are not changed when
            // the field is reassigned.
            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty texts become "-" so the record columns are never blank.
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Record layout: software version row, Results title, remarks, then a device error section
        /// only when errors were collected.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var results = new FormattedResult();

            // Falls back to "-" when instrument info could not be read during initialization.
            results.AppendTableRow(new TableRow()
            {
                Values = new[] {InMotionText.SwVersion, _instrumentInfo?.softwareVersion ?? "-"}
            });


            results.AppendTitle(new Title() {Key = "Base:Results"});
            AppendRemarks(results);

            if (ErrorList.Count > 0)
            {
                results.AppendTitle(new Title() {Key = "InMotion:DeviceErrorStatus"});
                // An exception while building rows is swallowed; rows added so far stay, and the
                // record is still appended and finished.
                try
                {
                    foreach (var error in ErrorList)
                    {
                        results.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                error.ItemText1,
                                InMotionText.Code + ": " + error.ItemText2,
                                InMotionText.Message + ": " + error.ItemText3,
                                InMotionText.Source + ": " + error.ItemText4,
                                InMotionText.Detail + ": " + error.ItemText5
                            }
                        });
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // StartRecord, AppendPart, FinishRecord is the order this method uses.
            _recordService.AppendPart(results);
            _recordService.FinishRecord();
        }

    }
}
