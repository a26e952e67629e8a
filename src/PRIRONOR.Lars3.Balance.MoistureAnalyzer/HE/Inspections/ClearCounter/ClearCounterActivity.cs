/*
 * Clears two temperature-calibration counters on an HE instrument and records the outcome. Update
 * builds a new dictionary holding both counters with empty values, then publishes it through
 * Counters and a property-change notice. Download reads the Clear flag of each entry and resets
 * each flagged counter through the balance statistics service, one after the other. It then writes
 * a record listing both counters with their flags and calls Update again. State goes from
 * Downloading to ReadyToFinish, or to Error if any step throws. Flags only reach Download if they
 * are set on the Counter objects from the latest Update.
 */
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter;
using PRIRONOR.Lars3.Record;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Linq;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.ClearCounter
{
    public class ClearCounterActivity: PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter.ClearCounterActivity
    {
        public ClearCounterActivity(IBalanceStatistics balanceStatistics, IRecordService recordService, IBuiltInWeights builtInWeights, IBalance balance) 
            : base(balanceStatistics, recordService, builtInWeights, balance)
        {
        }

        /// <summary>
        /// Each call replaces every Counter object, so flags set on the old objects are lost. The
        /// work is synchronous, which is why it returns an already completed task.
        /// </summary>
        protected override Task Update(CancellationToken cancellationToken)
        {
            _counters = new Dictionary<CounterType, Counter>
            {
                { CounterType.TempCalData, new Counter { Name = LocalizationManager.Translate("MoistureAnalyzer:TemperatureCalibrationData"), Value = string.Empty } },
                { CounterType.TempCalAndWeightCalCount, new Counter { Name = LocalizationManager.Translate("MoistureAnalyzer:TempAndWeightCalibrationCounts"), Value = string.Empty } }
            };

            // The Select query is deferred and reads this new dictionary. The notice that follows
            // tells bound views to re-read Counters.
            Counters = _counters.Select(o => o.Value);
            this.RaisePropertyChanged("Counters");

            return Task.FromResult(0);
        }

        public override async Task Download()
        {
            State = ClearCounterState.Downloading;
            try
            {
                // The record is opened before any reset so that the catch block can always close
                // it with FinishRecord.
                _recordService.StartRecord(GetType().FullName);

                // ContainsKey guards the indexer, which would otherwise throw
                // KeyNotFoundException. Only counters whose Clear flag is set are reset on the
                // instrument.
                if (_counters.ContainsKey(CounterType.TempCalData) && _counters[CounterType.TempCalData].Clear)
                {
                    // CurrentTask exposes the running reset, and the shared token allows it to be
                    // cancelled. The second reset starts only after this one has finished.
                    CurrentTask = _balanceStatistics.ResetTemperatureCalibrationData(CancellationTokenSource.Token);
                    await CurrentTask;
                }

                if (_counters.ContainsKey(CounterType.TempCalAndWeightCalCount) && _counters[CounterType.TempCalAndWeightCalCount].Clear)
                {
                    CurrentTask = _balanceStatistics.ResetTemperatureCalibrationAndWeighCalibrationCount(CancellationTokenSource.Token);
                    await CurrentTask;
                }

                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:ClearCounterTitle" });

                // Both entries are written whether cleared or not. For example, clearing only the
                // data gives that parameter true and the counts parameter false.
                foreach (var counter in _counters)
                {
                    switch (counter.Key)
                    {
                        case CounterType.TempCalData:
                            AddParameter(formattedResult, "MoistureAnalyzer:TemperatureCalibrationData", counter.Value.Clear);
                            break;
                        case CounterType.TempCalAndWeightCalCount:
                            AddParameter(formattedResult, "MoistureAnalyzer:TempAndWeightCalibrationCounts", counter.Value.Clear);
                            break;
                        default:
                            // Only the two keys added by Update are handled, so any other
                            // CounterType in the dictionary throws here.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // The flags are copied into formattedResult before this refresh, because Update
                // replaces the Counter objects that hold them.
                CurrentTask = Update(CancellationTokenSource.Token);
                await CurrentTask;

                // The part is appended and the record closed only after every instrument call has
                // succeeded.
                _recordService.AppendPart(formattedResult);
                _recordService.FinishRecord(null);
                State = ClearCounterState.ReadyToFinish;
            }
            catch (Exception)
            {
                // On failure the open record is closed and the exception is rethrown, with State
                // left at Error.
                State = ClearCounterState.Error;
                _recordService.FinishRecord(null);
                throw;
            }
        }
    }
}
