/*
 * Runs a least-squares linearization of a balance as a checklist activity. Activation checks the
 * connection and the specifications, switches the balance into service mode and queues a fixed
 * list of measurement jobs. Each Proceed call advances a state machine: it moves to the next job,
 * waits until the balance is stable and reads one block-seven value into a static list. After the
 * final job it passes all readings to a native solver, whose eight results are kept in a second
 * static list. A later Proceed writes those results to the balance, and Finish records the start
 * and end status together with both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Utility;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    public class LeastSquareActivity : ChecklistActivity
    {
        private static readonly ILogger _logger = new Logger();
        private int _selectedNumberOfSeries = 10;
        private readonly ICore _core;
        private readonly IModularBalance _modularBalance;
        private IRecordService _recordService;
        private NamedRecordPart _balanceStartStatus;
        private NamedRecordPart _balanceEndStatus;
        /// <summary>
        /// Set by the SelectedNumberOfSeries setter. Since the constructor assigns that property,
        /// HasUnsavedData reports true from construction on.
        /// </summary>
        private bool _dataChanged;
        private readonly IBalanceModeManager _balanceModeManager;
        /// <summary>
        /// Native library that holds the solver and its array helpers; all three imports below bind
        /// to it with the cdecl convention.
        /// </summary>
        private const string dllName = "LSLinLars.dll";
        /// <summary>
        /// 1-based position of the job being measured: DoActJob reads JobCollection[actJobPos - 1],
        /// so 0 means no job has started.
        /// </summary>
        private int actJobPos;
        private readonly ITestSpecificationProvider _testSpecificationProvider;
        private ITestSpecification _testSpecification;
        private ChecklistItem[] _items;
        private LeastSquareLinState _actLeastSquareLinState;
        private int _repeatabilityLoopCounter;
        public ObservableCollection<ILeastSquareValue> RepeatabilityList = new ObservableCollection<ILeastSquareValue>();
        private ILeastSquareValue Data = new LeastSquareValue();
        private Unit _dsmUnit = Unit.Gram;
        /// <summary>
        /// Raw block-seven readings, one per measured job, in measurement order. The list is
        /// static, so every instance shares it, and Proceed clears it when a run starts from Ready.
        /// </summary>
        private static List<double> _blockSevenWeightValues = new List<double>();
        /// <summary>
        /// Each solver call appends its eight values here. These are the values written to the
        /// device, and they are cleared together with the readings when a run starts.
        /// </summary>
        private static readonly List<double> _blockSevenMatlabValues = new List<double>();
        /// <summary>
        /// Job sequence filled on activation; its count decides when the solver runs.
        /// </summary>
        public ObservableCollection<LeastSquareLinMeasurementState> JobCollection = new ObservableCollection<LeastSquareLinMeasurementState>();
        /// <summary>
        /// Allocates a native rows x cols real array; the pointer it returns must be released with
        /// emxDestroyArray_real_T.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "emxCreate_real_T")]
        public static extern nint emxCreate_real_T(int rows, int cols);

        /// <summary>
        /// Solver entry point: it reads the readings array and fills xp0207, which main_LSLinLars
        /// sizes to eight. It also sets a status and writes a message into msgPtr, with the
        /// message's dimensions going into sz.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LSLinLarsMsg")]
        private static extern void LSLinLarsMsg(nint win, double modelFlag, double wstd, double[] xp0207, ref double status, nint msgPtr, int[] sz);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "emxDestroyArray_real_T")]
        private static extern void emxDestroyArray_real_T(nint win);

        /// <summary>
        /// A new pass/fail option array is built on every read.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public int ActJobPos
        {
            get => actJobPos;
            set
            {
                actJobPos = value;
                RaisePropertyChanged(nameof(ActJobPos));
            }
        }

        public override string Name => Text.LeastSquareLinearizationTitle;

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                }
            };
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        public Unit DsmUnit
        {
            get { return _dsmUnit; }

            set
            {
                _dsmUnit = value;
                RaisePropertyChanged(nameof(DsmUnit));
            }
        }

        /// <summary>
        /// Every assignment marks the activity as having unsaved data, even when the value is
        /// unchanged.
        /// </summary>
        public int SelectedNumberOfSeries
        {
            get { return _selectedNumberOfSeries; }

            set
            {
                _selectedNumberOfSeries = value;
                _dataChanged = true;
                RaisePropertyChanged(nameof(SelectedNumberOfSeries));
            }
        }

        public int RepeatabilityLoopCounter
        {
            get { return _repeatabilityLoopCounter; }

            set
            {
                _repeatabilityLoopCounter = value;
                RaisePropertyChanged(nameof(RepeatabilityLoopCounter));
            }
        }

        public LeastSquareLinState ActLeastSquareLinState
        {
            get { return _actLeastSquareLinState; }
            set
            {
                _actLeastSquareLinState = value;
                RaisePropertyChanged(nameof(ActLeastSquareLinState));
            }
        }

        /// <summary>
        /// Works in two calls. The first call only moves the linearization state to ReadyToFinish.
        /// A later call completes the activity, but only once the activity state is also Finished.
        /// </summary>
        public void SetFinishState()
        {
            if ((ActLeastSquareLinState == LeastSquareLinState.ReadyToFinish) && State == ChecklistActivityState.Finished)
            {
                RaiseCompleted();
            }
            else
            {
                ActLeastSquareLinState = LeastSquareLinState.ReadyToFinish;
            }
        }

        /// <summary>
        /// Performs one step of the run, chosen first by the activity state and then by the
        /// linearization state. In LsLinError, LsLinRunning or WriteLsLinToDevice nothing happens,
        /// so repeated calls while a job is measured or values are written have no effect.
        /// </summary>
        public async Task Proceed()
        {
            switch (State)
            {
                case ChecklistActivityState.Started:
                    switch (ActLeastSquareLinState)
                    {
                        case LeastSquareLinState.LsLinError:
                            break;
                        // Starting from Ready, position 0 becomes 1 and the shared lists are
                        // emptied, so readings and results from an earlier run are not mixed into
                        // this one.
                        case LeastSquareLinState.Ready:
                            ActJobPos++;
                            _blockSevenWeightValues.Clear();
                            _blockSevenMatlabValues.Clear();
                            await DoActJob();
                            break;
                        case LeastSquareLinState.LsLinStarted:
                            // Guards ActJobPos++ so DoActJob never indexes past the last job:
                            // DoActJob reads the previous position, so the last job is read at
                            // ActJobPos == Count.
                            if (ActJobPos < JobCollection.Count)
                            {
                                ActJobPos++;
                                await DoActJob();
                            }
                            break;
                        case LeastSquareLinState.ReadyToWriteLsLinToDevice:
                            // Switching state before the await keeps a second Proceed from
                            // starting another write while this one runs.
                            ActLeastSquareLinState = LeastSquareLinState.WriteLsLinToDevice;
                            _logger.Debug("Starte mit schreiben");
                            try
                            {
                                await _modularBalance.SetBlockSevenValuesAsync(_blockSevenMatlabValues, CancellationTokenSource.Token);
                            }
                            catch (Exception ex)
                            {
                                // On failure the solver values are logged for diagnosis and the
                                // run ends in Error. The next Proceed then completes the activity
                                // without creating a record.
                                _logger.Debug("Anzahl  gefundener XP Werte: " + _blockSevenMatlabValues.Count);
                                _logger.Debug("Gefundene XP Werte:");
                                foreach (var value in _blockSevenMatlabValues)
                                {
                                    _logger.Debug(value);
                                }
                                _logger.Debug("Fehler beim Schreiben" + ex);
                                ActLeastSquareLinState = LeastSquareLinState.Error;
                                break;
                            }
                            _logger.Debug("schreiben beendet");
                            ActLeastSquareLinState = LeastSquareLinState.ReadyToFinish;
                            // Both states move on, so the next Proceed goes to Finish.
                            State = ChecklistActivityState.ReadyToFinish;
                            break;
                        case LeastSquareLinState.Error:
                            RaiseCompleted();
                            break;
                    }
                    break;
                case ChecklistActivityState.ReadyToFinish:
                    await Finish();
                    break;
            }
        }

        /// <summary>
        /// Measures the job at ActJobPos - 1. Jobs whose enum value lies between GetZero_5 and
        /// WeightCombination_4_7, inclusive by the enum's order, get no reading: the loop advances
        /// ActJobPos past them to the next job outside that range.
        /// </summary>
        private async Task DoActJob()
        {
            while (JobCollection[ActJobPos - 1] >= LeastSquareLinMeasurementState.GetZero_5 &&
                   JobCollection[ActJobPos - 1] <= LeastSquareLinMeasurementState.WeightCombination_4_7)
            {
                ActJobPos++;
            }

            // LsLinRunning has no branch in Proceed, so further calls are ignored until the
            // reading is stored.
            ActLeastSquareLinState = LeastSquareLinState.LsLinRunning;
            _logger.Debug("Starte Stabilisation");
            // Polls block 97 every 100 ms until it reports a value of at least 1, then waits
            // another 5 s before reading. Cancelling the token ends either wait by throwing from
            // Task.Delay.
            while (await _modularBalance.GetStabilityFromBlock97(CancellationTokenSource.Token) < 1)
            {
                await Task.Delay(100, CancellationTokenSource.Token);
            }
            await Task.Delay(5000, CancellationTokenSource.Token);
            _logger.Debug("Stabilisation erreicht");
            _logger.Debug("Lese Block sieben");
            // One reading per measured job; the order of this list is the order in which the
            // solver receives them.
            _blockSevenWeightValues.Add((double)await _modularBalance.GetBlockSevenValue(CancellationTokenSource.Token));
            // LsLinStarted lets the next Proceed advance to the following job.
            ActLeastSquareLinState = LeastSquareLinState.LsLinStarted;
            _logger.Debug("Block sieben gelesen");

            // The solver runs only after the final job's reading. With 22 jobs that happens when
            // ActJobPos reaches 22. A failed solver run leaves nothing to write: the state is Error.
            if (ActJobPos == JobCollection.Count)
            {
                _logger.Debug("Starte Berechnungen");
                var solved = main_LSLinLars();
                _logger.Debug("Berechnungen abgeschlossen");
                ActLeastSquareLinState = solved ? LeastSquareLinState.ReadyToWriteLsLinToDevice : LeastSquareLinState.Error;
            }
        }

        public LeastSquareActivity(IBalanceModeManager balanceModeManager, IRecordService recordService, ICore core,
            ITestSpecificationProvider testSpecificationProvider, IModularBalance modularBalance)
            : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _modularBalance = modularBalance;
            _balanceModeManager = balanceModeManager;
            SelectedNumberOfSeries = 10;
            _recordService = recordService;
            _testSpecificationProvider = testSpecificationProvider;
        }

        public override bool HasUnsavedData
        {
            get { return _dataChanged; }
        }

        /// <summary>
        /// Cancelling marks the result Failed and the linearization state Error before the base
        /// cancellation runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            Result = ExecutorResult.Failed;
            ActLeastSquareLinState = LeastSquareLinState.Error;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Queues the job sequence first, then switches the balance to service mode.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            
	        // Four blocks of zero, load and unload are followed by a zero, seven weight
	        // combinations, a final removal and a last zero. That gives 22 jobs, the count
	        // DoActJob compares ActJobPos with.
	        JobCollection.Add(LeastSquareLinMeasurementState.GetZero_1);
	        JobCollection.Add(LeastSquareLinMeasurementState.InitWeight_1);
	        JobCollection.Add(LeastSquareLinMeasurementState.RemoveWeight_1);
	        
	        JobCollection.Add(LeastSquareLinMeasurementState.GetZero_2);
	        JobCollection.Add(LeastSquareLinMeasurementState.InitWeight_2);
	        JobCollection.Add(LeastSquareLinMeasurementState.RemoveWeight_2);
	        
	        JobCollection.Add(LeastSquareLinMeasurementState.GetZero_3);
	        JobCollection.Add(LeastSquareLinMeasurementState.InitWeight_3);
	        JobCollection.Add(LeastSquareLinMeasurementState.RemoveWeight_3);

	        JobCollection.Add(LeastSquareLinMeasurementState.GetZero_4);
            JobCollection.Add(LeastSquareLinMeasurementState.InitWeight_4);
            JobCollection.Add(LeastSquareLinMeasurementState.RemoveWeight_4);
            
            JobCollection.Add(LeastSquareLinMeasurementState.GetZero_5);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_1);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_2);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_3);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_4);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_5);
            JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_6);
	        JobCollection.Add(LeastSquareLinMeasurementState.WeightCombination_4_7);
	        JobCollection.Add(LeastSquareLinMeasurementState.RemoveWeight_Last);
	        JobCollection.Add(LeastSquareLinMeasurementState.GetZero_6);


            // 0 means no job has started; the first Proceed from Ready moves it to 1.
            ActJobPos = 0;

            try
            {
                // The callback sets Ready on success and Error otherwise.
                await _balanceModeManager.EnsureModeAsync(BalanceMode.Service, state =>
                {
                    ActLeastSquareLinState = (state == BalanceModeManagerState.Successful)
                        ? LeastSquareLinState.Ready
                        : LeastSquareLinState.Error;
                }, cancellationToken);

                // following has to remain here because after startup finished, default state is somehow activity state.
                State = State;
                Data.Index = 1;
            }
            catch (Exception)
            {
                // A failure leaves the state at Error and skips the Started and Ready assignments
                // below, so a later Proceed in the Started state only completes the activity.
                ActLeastSquareLinState = LeastSquareLinState.Error;
                return;
            }

            State = ChecklistActivityState.Started;
            ActLeastSquareLinState = LeastSquareLinState.Ready;
        }

        /// <summary>
        /// Checks preconditions before the base activation. The core must be connected; otherwise
        /// ConnectionRequiredException is thrown.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            try
            {
                // The repeatability specification is fetched only to find out whether the DSM unit
                // is supported. Its value is discarded, and an unsupported unit stops activation
                // with a localized message.
                await _testSpecificationProvider.GetRepeatabilitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException ex)
            {
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, ex);
            }

            try
            {
                // On failure _testSpecification stays null and activation continues.
                _testSpecification = await _testSpecificationProvider.GetSpecification(cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // On failure the start status stays null and activation continues.
                _balanceStartStatus =
                    await RecordHelper.GetBalanceStatusAtStartAsync(_modularBalance, cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }

            await base.OnActivateAsync(cancellationToken);
        }

        public override async Task Finish()
        {
            // The end status is read before the record is built, so both status parts are set when
            // CreateRecord runs. After that the activity is marked Finished and completed.
            _balanceEndStatus = await RecordHelper.GetBalanceStatusAtEndAsync(_modularBalance, CancellationTokenSource.Token);

            CreateRecord();
            State = ChecklistActivityState.Finished;
            RaiseCompleted();
        }

        /// <summary>
        /// Polls the display unit every 500 ms until it equals DsmUnit. The loop also stops when
        /// the activity's own token is cancelled, while the delay uses the passed token.
        /// </summary>
        private async Task WaitForCorrectUnitAsync(CancellationToken cancellationToken)
        {
            while (!CancellationTokenSource.Token.IsCancellationRequested && await _modularBalance.GetDisplayUnitAsync(cancellationToken) != DsmUnit)
            {
                await Task.Delay(500, cancellationToken);
            }
        }

        private async Task<bool> BalanceUnitIsDsmUnitAsync(CancellationToken cancellationToken)
        {
            return await _modularBalance.GetDisplayUnitAsync(cancellationToken) == DsmUnit;
        }

        protected override void CreateRecord()
        {
            // Builds a record keyed by the activity's type name, holding the start and end status,
            // then the solver values and the raw readings. The values are numbered from 0 and
            // formatted with the invariant culture. Any exception is swallowed, so Finish still
            // completes when recording fails.
            try
            {
                _recordService.StartRecord(GetType().FullName);
                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
		        _recordService.AppendPart(_balanceStartStatus);
                _recordService.AppendPart(_balanceEndStatus);

                FormattedResult values = new FormattedResult();
                values.AppendTitle(new Title()
                {
                    Key = "Balance:CalculatedXpCommandValues"
                });
                var counter = 0;
                
                // For example, eight solver values give the keys Value 0 to Value 7.
                foreach (var jobItem in _blockSevenMatlabValues)
                {
                    values.AppendParameter(new ParameterWithFixedWidth()
                    {
                        Key = "Value " + counter,
                        Value = jobItem.ToString(CultureInfo.InvariantCulture)
                    });
                    counter++;
                }
                values.AppendTitle(new Title()
                {
                    Key = "Balance:BlockSevenValues"
                });
                // Numbering restarts at 0 for the readings.
                counter = 0;
                foreach (var jobItem in _blockSevenWeightValues)
                {
                    values.AppendParameter(new ParameterWithFixedWidth()
                    {
                        Key = "Value " + counter,
                        Value =  jobItem.ToString(CultureInfo.InvariantCulture)
                    });
                    counter++;
                }

                _recordService.AppendPart(values);
	            _recordService.FinishRecord();
            }
            catch
            {
                // ignored
            }



        }

        /// <summary>
        /// Creates a native n x 1 array sized to the number of readings and copies the readings
        /// into its data buffer. It returns the native array itself, which emxDestroyArray_real_T
        /// frees.
        /// </summary>
        private static nint argInit_Unboundedx1_real_T()
        {
            var pArray = emxCreate_real_T(_blockSevenWeightValues.Count, 1);
            // The header is copied into managed memory only to get its data pointer; Marshal.Copy
            // then writes into the native buffer behind pArray.
            var emxArray = Marshal.PtrToStructure<emxArray_real_T>(pArray);
	        _logger.Debug("Gesammelte Werte");

	        foreach (var value in _blockSevenWeightValues)
	        {
		        _logger.Debug(value.ToString(CultureInfo.InvariantCulture));
	        }

	        var values = _blockSevenWeightValues.ToArray();
            Marshal.Copy(values, 0, emxArray.data, values.Length);
           
            return pArray;
        }
        
        /// <summary>
        /// Calls the native solver with model flag 4 and wstd 0.0001. It receives 8 result values,
        /// which are appended to the values that are later written to the device. Returns false
        /// when the solver reports a failure (a negative status).
        /// </summary>
        private static bool main_LSLinLars()
        {
            nint emxArg1;

            double status = 0;
            var xp0207_data = new double[8];
            var msg_data = new char[100];
            var msg_size = new int[2];
            // Message buffer for the solver, sized from the 100-element char array; the solver
            // reports the used size in msg_size.
            var pnt = Marshal.AllocHGlobal(msg_data.Length * Marshal.SizeOf(msg_data[0]));


            /* Initialize function 'LSLinLars' input arguments. */
            /* Initialize function input argument 'win'. */
            emxArg1 = argInit_Unboundedx1_real_T();

            var modelFlag = 4;
            var wstd = 0.0001;
            LSLinLarsMsg(emxArg1, modelFlag, wstd, xp0207_data, ref status, pnt, msg_size);
            _logger.Debug("MatlabStatus");
	        _logger.Debug(status);
            try
            {
                // Reads as many ANSI characters as msg_size[1] gives; a failure here only loses
                // the log line.
                var theReturnMessage = Marshal.PtrToStringAnsi(pnt, msg_size[1]);
                _logger.Debug("MatlabMessage");
                _logger.Debug(theReturnMessage);
            }
            catch (Exception)
            {
                // ignored
            }
            // Results are appended whatever the status. With a negative status the caller sets
            // Error, and they are never written to the device.
            foreach (var item in xp0207_data)
            {
	            _blockSevenMatlabValues.Add(item);
            }

            // Frees the native input array; the readings stay in the managed list for the record.
            emxDestroyArray_real_T(emxArg1);
            return status >= 0;
        }

        protected override void OnReset()
        {
            // Rebuilds the single checklist item with fresh pass/fail options before the base
            // reset.
            _items = new ChecklistItem[]
            {
                new ChecklistItem("A", "PerformTheRepeatabilityTest", "DaVinci:LiftingLeverTestResultIs",
                    CreateOptions())


            };
            base.OnReset();
        }
    }
}
