/*
 * Reads eight usage counters from a connected balance, lets the user mark which ones to reset,
 * resets the marked ones and writes a record of the choices. Activation switches the balance on,
 * ignoring failures, then Update fills a dictionary keyed by CounterType and exposes its values as
 * Counters for binding. Download reads the Clear flags on those same Counter objects and calls the
 * matching reset for each flagged counter, in enum order. It then appends a Yes/No parameter per
 * counter to a record, re-reads all counters and closes the record. State goes from Downloading to
 * ReadyToFinish, or to Error when any step throws, and Finish completes the activity.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Activity;
    using Localization;
    using PRIRONOR.Lars3.Record;

    public class ClearCounterActivity : BaseActivity
    {
        /// <summary>
        /// Keys of the counter dictionary. Update adds an entry only for each counter that was read
        /// successfully, and Download checks membership before resetting or recording one.
        /// </summary>
        private enum CounterType
        {
            KeyPresses = 0,
            WeightMovements,
            OperatingHours,
            OperatingHoursSinceService,
            LoadWeighed,
            NumberOfWeighings,
            BacklightOperatingHours,
            ApplicationActivation,
        }

        public override string Name => Properties.Text.ClearCounterTitle;
        /// <summary>
        /// Lazy projection over the values of the dictionary that was in _counters when it was
        /// assigned. Each enumeration therefore yields the same Counter objects whose Clear flags
        /// Download later reads, until the next Update replaces both.
        /// </summary>
        public IEnumerable<Counter> Counters { get; private set; }
        /// <summary>
        /// Null until the first Update completes; Download indexes it directly, so activation must
        /// have run first.
        /// </summary>
        private Dictionary<CounterType, Counter> _counters;
        private readonly IBalanceStatistics _balanceStatistics;
        private readonly IRecordService _recordService;
        private readonly IBalance _balance;

        public ClearCounterActivity(
            IBalanceStatistics balanceStatistics,
            IRecordService recordService,
            IBalance balance)
        {
            this._balanceStatistics = balanceStatistics;
            this._recordService = recordService;
            this._balance = balance;
        }

        private ClearCounterState _state;
        /// <summary>
        /// Assigning the current value again raises no change notification, so listeners only see
        /// real transitions.
        /// </summary>
        public ClearCounterState State
        {
            get => this._state;
            set
            {
                if (value == this._state)
                    return;

                this._state = value;
                this.RaisePropertyChanged(nameof(ClearCounterActivity.State));
            }
        }

        /// <summary>
        /// Failures while switching the balance on are swallowed so the counters are still read. A
        /// connector failure during the read surfaces from Update as ConnectionRequiredException
        /// and stops activation before the base activation runs.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                await this._balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
                // intentionally left blank
            }

            await this.Update(cancellationToken);
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Builds a fresh dictionary with one guarded read per counter. A connector failure in any
        /// read aborts the whole refresh with ConnectionRequiredException and leaves _counters and
        /// Counters unchanged. Any other failure only drops that counter, so it is neither
        /// displayed, reset nor recorded. The dictionary stays local until every read has been
        /// attempted, so bindings never see a partly filled one.
        /// </summary>
        private async Task Update(CancellationToken cancellationToken)
        {
            var counters = new Dictionary<CounterType, Counter>();

            try
            {
                string value = await this._balanceStatistics.GetTotalNumberOfKeyPressesAsync(cancellationToken);
                // Clear is not set here, so a fresh read does not carry over any selection made on
                // the previous Counter objects.
                counters.Add(CounterType.KeyPresses,
                    new Counter
                    {
                        Name = LocalizationManager.Translate("Balance:TotalKeyPresses"),
                        Value = value
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }

            try
            {
                string value = await this._balanceStatistics.GetTotalNumberOfBuiltInWeightMovementsAsync(cancellationToken);
                counters.Add(CounterType.WeightMovements,
                    new Counter
                    {
                        Name = LocalizationManager.Translate("Balance:TotalWeightMovements"),
                        Value = value
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }

            try
            {
                // Only days and hours are shown; a reading with Days 3 and Hours 7 becomes "3 d :
                // 7 h".
                OperatingHours operatingHours = await this._balanceStatistics.GetOperatingHoursAsync(cancellationToken);
                counters.Add(CounterType.OperatingHours,
                    new Counter
                    {
                        Name = LocalizationManager.Translate("Balance:OperatingHours"),
                        Value = $"{operatingHours.Days} d : {operatingHours.Hours} h"
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }

            try
            {
                var value = await this._balanceStatistics.GetOperatingHoursSinceLastServiceAsync(cancellationToken);
                counters.Add(CounterType.OperatingHoursSinceService,
                    new Counter
                    {
                        Name = LocalizationManager.Translate("Balance:OperatingHoursSinceService"),
                        Value = value
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }

            try
            {
                var value = await this._balanceStatistics.GetTotalLoadWeighedAsync(cancellationToken);
                counters.Add(CounterType.LoadWeighed,
                    new Counter
                    {
                        Name = LocalizationManager.Translate("Balance:TotalLoadWeighed"),
                        Value = value
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }
            try
            {
                var value =
                    await this._balanceStatistics.GetTotalNumberOfWeighingsAsync(cancellationToken);
                counters.Add(CounterType.NumberOfWeighings,
                    new Counter
                    {
                        Name = LocalizationManager.Translate(
                            "Balance:TotalNumberOfWeighings"),
                        Value = value
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }
            try
            {
                OperatingHours operatingHours =
                    await this._balanceStatistics.GetBacklightOperatingHoursAsync(cancellationToken);
                counters.Add(CounterType.BacklightOperatingHours,
                    new Counter
                    {
                        Name = LocalizationManager.Translate(
                            "Balance:BacklightOperatingHours"),
                        Value =
                            $"{operatingHours.Days} d : {operatingHours.Hours} h"
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }
            try
            {
                // The result of this call is discarded. When the call succeeds, the entry is added
                // with the translated Base:Divers text as its value.
                await this._balanceStatistics.GetApplicationActivationsAsync(cancellationToken);
                counters.Add(CounterType.ApplicationActivation,
                    new Counter
                    {
                        Name = LocalizationManager.Translate(
                            "Balance:ApplicationActivationCounters"),
                        Value =
                            LocalizationManager.Translate("Base:Divers")
                    });
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // value will not bind to UI
            }

            // Reached only after every read has been attempted; a connector exception thrown above
            // skips these lines entirely.
            this._counters = counters;
            this.Counters = this._counters.Select(o => o.Value);
            this.RaisePropertyChanged(nameof(this.Counters));
        }

        /// <summary>
        /// Resets the counters whose Clear flag is set, one at a time and each awaited before the
        /// next. Cancellation comes from the base activity's CancellationTokenSource, since the
        /// method takes no token. A failure stops the remaining resets, sets State to Error, still
        /// closes the record and rethrows, so counters reset before the failure stay reset.
        /// </summary>
        public async Task Download()
        {
            this.State = ClearCounterState.Downloading;

            try
            {
                // start record
                this._recordService.StartRecord(this.GetType().FullName);

                // ContainsKey is checked first because a counter whose read failed in Update has
                // no entry, and indexing it would throw KeyNotFoundException.
                if (this._counters.ContainsKey(CounterType.KeyPresses) &&
                    this._counters[CounterType.KeyPresses].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetTotalNumberOfKeyPressesAsync(
                            this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.WeightMovements) &&
                    this._counters[CounterType.WeightMovements].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetTotalNumberOfBuiltInWeightMovementsAsync(
                            this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.OperatingHours) &&
                    this._counters[CounterType.OperatingHours].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetOperatingHoursAsync(this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.OperatingHoursSinceService) &&
                    this._counters[CounterType.OperatingHoursSinceService].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetOperatingHoursSinceLastServiceAsync(this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.LoadWeighed) &&
                    this._counters[CounterType.LoadWeighed].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetTotalLoadWeighedAsync(this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.NumberOfWeighings) &&
                    this._counters[CounterType.NumberOfWeighings].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetTotalNumberOfWeighingsAsync(
                            this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.BacklightOperatingHours) &&
                    this._counters[CounterType.BacklightOperatingHours].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetBacklightOperatingHoursAsync(
                            this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                if (this._counters.ContainsKey(CounterType.ApplicationActivation) &&
                    this._counters[CounterType.ApplicationActivation].Clear)
                {
                    this.CurrentTask =
                        this._balanceStatistics.ResetApplicationActivationsAsync(
                            this.CancellationTokenSource.Token);
                    await this.CurrentTask;
                }

                // Adds one parameter for every counter present in _counters, whether or not it was
                // reset. The record shows Yes for reset counters and No for the others, and leaves
                // out counters that could not be read.
                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:ClearCounterTitle" });
                foreach (KeyValuePair<CounterType, Counter> counterItem in this._counters)
                {
                    switch (counterItem.Key)
                    {
                        case CounterType.KeyPresses:
                            this.AddParameter(formattedResult, "Balance:TotalKeyPresses",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.WeightMovements:
                            this.AddParameter(formattedResult, "Balance:TotalWeightMovements",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.OperatingHours:
                            this.AddParameter(formattedResult, "Balance:OperatingHours",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.OperatingHoursSinceService:
                            this.AddParameter(formattedResult, "Balance:OperatingHoursSinceService",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.LoadWeighed:
                            this.AddParameter(formattedResult, "Balance:TotalLoadWeighed",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.NumberOfWeighings:
                            this.AddParameter(formattedResult, "Balance:TotalNumberOfWeighings",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.BacklightOperatingHours:
                            this.AddParameter(formattedResult, "Balance:BacklightOperatingHours",
                                counterItem.Value.Clear);
                            break;

                        case CounterType.ApplicationActivation:
                            this.AddParameter(formattedResult, "Balance:ApplicationActivationCounters",
                                counterItem.Value.Clear);
                            break;

                        // Reached only if a CounterType member gets added to Update without a
                        // matching case here, since every current member has one.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                this._recordService.AppendPart(formattedResult);

                // update
                this.CurrentTask = this.Update(this.CancellationTokenSource.Token);
                // The re-read replaces _counters with new Counter objects holding post-reset
                // values. If it fails, the catch below sets State to Error even though the resets
                // above already took effect.
                await this.CurrentTask;

                // save record
                this._recordService.FinishRecord();

                // Reached only after the record is finished; the view model then treats Proceed as
                // Finish.
                this.State = ClearCounterState.ReadyToFinish;
            }
            catch (Exception)
            {
                // The record is closed here too, so a failure after StartRecord still ends the
                // record before the exception is rethrown to the caller.
                this.State = ClearCounterState.Error;

                this._recordService.FinishRecord();
                throw;
            }
        }

        /// <summary>
        /// Raises completion without checking State; the view model calls it only in ReadyToFinish.
        /// </summary>
        public void Finish()
        {
            this.RaiseCompleted();
        }

        /// <summary>
        /// Values are translation keys rather than text: true becomes "Base:Yes" and false
        /// "Base:No", passed in a TranslatableParameter.
        /// </summary>
        private void AddParameter(FormattedResult formattedResult, string nameKey, bool value)
        {
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = nameKey,
                Value = value ? "Base:Yes" : "Base:No"
            });
        }
    }
}
