/*
 * Reads a moisture analyzer's usage counters, lets the user mark some for clearing, resets the
 * marked ones on the device and records which were cleared. Activation switches the balance on and
 * calls Update, which rebuilds the counter dictionary from the statistics service depending on
 * whether the balance has built-in weights and an automated door. Download resets each marked
 * counter in turn, writes a record with the Clear flag of every counter present, then calls Update
 * again to show the new values. State moves from Downloading to ReadyToFinish or Error, and Finish
 * ends the activity.
 */
#region

using PRIRONOR.Lars3.Balance.Inspection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance;

#endregion

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter
{
    public class ClearCounterActivity : BaseActivity
    {
        #region Members

        protected readonly IBalanceStatistics _balanceStatistics;
        protected readonly IRecordService _recordService;
        
        private readonly IBuiltInWeights _builtInWeights;
        private readonly IBalance _balance;
        /// <summary>
        /// Set by each Update from the balance; it decides whether a door cycle counter is offered.
        /// </summary>
        private bool _hasAutomatedDoor;
        private ClearCounterState _state;

        #endregion

        public override string Name => Text.ClearCounterTitle;

        /// <summary>
        /// Keyed by counter kind so Download can match each counter to its own reset call. It holds
        /// only the kinds Update added for this balance, and Update replaces the whole dictionary
        /// rather than editing it.
        /// </summary>
        protected Dictionary<CounterType, Counter> _counters { get; set; }
        /// <summary>
        /// A lazy projection of the dictionary's values for binding; Update reassigns it together
        /// with the dictionary.
        /// </summary>
        public IEnumerable<Counter> Counters { get; protected set; }

        /// <summary>
        /// Download's switch handles only the five kinds that Update adds; a kind put into the
        /// dictionary without its own case there makes Download throw ArgumentOutOfRangeException.
        /// </summary>
        protected enum CounterType
        {
            WeightMovements,
            OperatingHours,
            LoadWeighed,
            NumberOfWeighings,
            DoorCycles,
            TempCalData,
            TempCalAndWeightCalCount // "Current Calibration - Temperature Calibration and Weight Calibrations Cycle"
        }

        public ClearCounterActivity(IBalanceStatistics balanceStatistics, IRecordService recordService, 
            IBuiltInWeights builtInWeights, IBalance balance)
        {
            _balanceStatistics = balanceStatistics;
            _recordService = recordService;
            _builtInWeights = builtInWeights;
            _balance = balance;
        }


        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes, so setting the
        /// same state twice notifies once.
        /// </summary>
        public ClearCounterState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // A ConnectorException while switching on becomes ConnectionRequiredException and
            // stops activation; any other exception is ignored and activation goes on to read the
            // counters.
            try
            {
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                // we don't have to worry about the activity signature because we only read statistics
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {

            }

            // Counters are read before the base activation runs, so they exist once the activity
            // is active; a failure in Update also stops activation.
            await Update(cancellationToken);
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Requires the balance to also implement IModularBalance, because of the cast used for the
        /// door query, which runs before the try below.
        /// </summary>
        protected virtual async Task Update(CancellationToken cancellationToken)
        {
            bool hasBuiltInWeights = _builtInWeights.HasBuiltInWeights;
            _hasAutomatedDoor = await ((IModularBalance)_balance).HasAutomatedDoor(cancellationToken);

            // Filled in a local dictionary and assigned only at the end, so a failure part way
            // through leaves the previous counters in place.
            var counters = new Dictionary<CounterType, Counter>();

            try
            {
                // Load and weighing counters are offered only on balances with built-in weights.
                if (hasBuiltInWeights)
                {
                    counters.Add(CounterType.LoadWeighed,
                                 new Counter()
                                 {
                                     Name = LocalizationManager.Translate("MoistureAnalyzer:TotalLoadedWeight"),
                                     Value = await _balanceStatistics.GetTotalLoadWeighedAsync(cancellationToken)
                                 });

                    counters.Add(CounterType.NumberOfWeighings,
                                 new Counter()
                                 {
                                     Name = LocalizationManager.Translate("MoistureAnalyzer:TotalNumberOfWeighings"),
                                     Value =
                                         await _balanceStatistics.GetTotalNumberOfWeighingsAsync(cancellationToken)
                                 });
                }
                var heaterOperatingInfo = await _balanceStatistics.GetHeaterOperatingInfoAsync(cancellationToken);
                // Heater time is shown as the Hours and Minutes of the TimeSpan, so 3 h 7 min
                // gives "3 h : 7 m".
                counters.Add(CounterType.OperatingHours, new Counter()
                {
                    Name = LocalizationManager.Translate("MoistureAnalyzer:HeaterOperatingHours"),
                    Value = $"{heaterOperatingInfo.OperatingTime.Hours} h : {heaterOperatingInfo.OperatingTime.Minutes} m"
                });


                if (hasBuiltInWeights)
                {
                    var builtInWeightMovementsTotal =
                        await _balanceStatistics.GetTotalNumberOfBuiltInWeightMovementsAsync(cancellationToken);
                    counters.Add(CounterType.WeightMovements, new Counter()
                    {
                        Name = LocalizationManager.Translate("MoistureAnalyzer:TotalMovementsOfBuiltInWeight"),
                        Value = builtInWeightMovementsTotal
                    });
                }

                // The door cycle counter appears only on balances with an automated door; its
                // value is the total as a string.
                if (_hasAutomatedDoor)
                {
                    var doorInfo = await _balanceStatistics.GetDoorCyclesInfoAsync(cancellationToken);
                    counters.Add(CounterType.DoorCycles, new Counter()
                    {
                        Name = LocalizationManager.Translate("MoistureAnalyzer:DoorCyclesTotal"),
                        Value = doorInfo.Total.ToString()
                    });
                }
            }
            catch (ConnectorException)
            {
                // A connector error from any statistics read becomes ConnectionRequiredException;
                // other exceptions pass through unchanged.
                throw new ConnectionRequiredException();
            }

            _counters = counters;
            Counters = _counters.Select(o => o.Value);
            // Needed because the Counters setter raises no notification itself.
            RaisePropertyChanged(nameof(Counters));
        }

        /// <summary>
        /// Resets each counter whose Clear flag is set, in the order weight movements, heater
        /// hours, load, weighings, door cycles, awaiting each before the next. A kind missing from
        /// the dictionary is skipped. Update must have run first, since _counters is null before
        /// that.
        /// </summary>
        public virtual async Task Download()
        {
            State = ClearCounterState.Downloading;

            try
            {
                // The record is named after the runtime type's full name, so a subclass's records
                // carry the subclass name.
                _recordService.StartRecord(GetType().FullName);

                if (_counters.ContainsKey(CounterType.WeightMovements)
                    && _counters[CounterType.WeightMovements].Clear)
                {
                    // Each reset is stored in CurrentTask before being awaited and uses the
                    // activity's own CancellationTokenSource token.
                    CurrentTask = _balanceStatistics.ResetTotalNumberOfBuiltInWeightMovementsAsync(CancellationTokenSource.Token);
                    await CurrentTask;
                }

                if (_counters.ContainsKey(CounterType.OperatingHours)
                    && _counters[CounterType.OperatingHours].Clear)
                {
                    CurrentTask = _balanceStatistics.ResetHeaterOperatingHoursAsync(CancellationTokenSource.Token);
                    await CurrentTask;
                }
                
                if (_counters.ContainsKey(CounterType.LoadWeighed)
                    && _counters[CounterType.LoadWeighed].Clear)
                {
                    CurrentTask = _balanceStatistics.ResetTotalLoadWeighedAsync(CancellationTokenSource.Token);
                    await CurrentTask;
                }

                if (_counters.ContainsKey(CounterType.NumberOfWeighings)
                    && _counters[CounterType.NumberOfWeighings].Clear)
                {
                    CurrentTask = _balanceStatistics.ResetTotalNumberOfWeighingsAsync(CancellationTokenSource.Token);
                    await CurrentTask;
                }
                if (_counters.ContainsKey(CounterType.DoorCycles)
                    && _counters[CounterType.DoorCycles].Clear)
                {
                    CurrentTask = _balanceStatistics.ResetDoorCyclesAsync(CancellationTokenSource.Token);
                    await CurrentTask;
                }
                

                // The record lists every counter present with Yes or No for its Clear flag, not
                // only the ones cleared.
                FormattedResult formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:ClearCounterTitle" });

                // This must run before Update below, which replaces _counters with new Counter
                // objects whose Clear is never set in Update.
                foreach (var counter in _counters)
                {
                    switch (counter.Key)
                    {
                        case CounterType.WeightMovements:
                            AddParameter(formattedResult, "MoistureAnalyzer:TotalMovementsOfBuiltInWeight", counter.Value.Clear); 
                            break;
                        case CounterType.OperatingHours:
                            AddParameter(formattedResult, "MoistureAnalyzer:HeaterOperatingHours", counter.Value.Clear); 
                            break;
                        case CounterType.LoadWeighed:
                            AddParameter(formattedResult, "MoistureAnalyzer:TotalLoadedWeight", counter.Value.Clear);
                            break;
                        case CounterType.NumberOfWeighings:
                            AddParameter(formattedResult, "MoistureAnalyzer:TotalNumberOfWeighings", counter.Value.Clear);
                            break;
                        case CounterType.DoorCycles:
                            AddParameter(formattedResult, "MoistureAnalyzer:DoorCyclesTotal", counter.Value.Clear);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Refreshes the values so cleared counters show their new readings; the record is
                // appended and finished only after this succeeds.
                CurrentTask = Update(CancellationTokenSource.Token);
                await CurrentTask;
                _recordService.AppendPart(formattedResult);
                _recordService.FinishRecord();

                State = ClearCounterState.ReadyToFinish;
            }
            catch (Exception)
            {
                // On any failure, including one from Update, the record is still finished and the
                // exception is rethrown after State becomes Error.
                State = ClearCounterState.Error;
                _recordService.FinishRecord();
                throw;
            }
        }

        public void Finish()
        {
            // Ends the activity through RaiseCompleted whatever the current State is.
            RaiseCompleted();
        }

        /// <summary>
        /// Adds one line whose name and value are both translation keys, with Base:Yes or Base:No
        /// as the value rather than translated text.
        /// </summary>
        protected void AddParameter(FormattedResult formattedResult, string nameKey, bool value)
        {
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = nameKey,
                Value = value ? "Base:Yes" : "Base:No"
            });
        }
    }
}
