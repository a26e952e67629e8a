/*
 * Reads the balance's next battery change date, proposes a date five years ahead and writes the
 * date the user confirms back to the balance, recording both dates. Activation switches the
 * balance on, loads the current date and seeds NewBatteryChangeDate. The setter validates every
 * new value. Finish switches the balance on again, stores the date, writes a record and completes.
 * State goes from Editing to Downloading, then to Finished or Error, and once in Error a further
 * Finish only completes.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Activity;
    using Connector;
    using PRIRONOR.Lars3.Record;
    using Text = Properties.Text;

    public class NextBatteryChangeActivity : BaseActivity
    {
        public override string Name => Text.NextBatteryChangeTitle;

        /// <summary>
        /// Set when the last assignment to NewBatteryChangeDate was rejected and cleared on the
        /// next attempt. It keeps HasUnsavedData true after a rejected entry even though the stored
        /// date did not change.
        /// </summary>
        private bool _hasValueProblems;

        #region State

        private NextBatteryChangeState _state = NextBatteryChangeState.Editing;

        public NextBatteryChangeState State
        {
            get => this._state;
            set
            {
                if (value == this._state)
                    return;

                this._state = value;
                this.RaisePropertyChanged(nameof(this.State));
            }
        }

        #endregion

        #region CurrentBatteryChangeDate

        private DateTime? _currentBatteryChangeDate;

        public DateTime? CurrentBatteryChangeDate
        {
            get => this._currentBatteryChangeDate;
            set
            {
                if (value == this._currentBatteryChangeDate)
                    return;

                this._currentBatteryChangeDate = value;
                this.RaisePropertyChanged(nameof(this.CurrentBatteryChangeDate));
            }
        }

        #endregion

        #region NewBatteryChangeDate

        private DateTime _newBatteryChangeDate;

        /// <summary>
        /// Validation runs before the equality check, so assigning the current value again is still
        /// checked. A rejected value throws ArgumentException and is not stored. A date before
        /// today fails, as does any date in year 2100 or later, while any date in 2099 passes.
        /// </summary>
        public DateTime NewBatteryChangeDate
        {
            get => this._newBatteryChangeDate;
            set
            {
                this._hasValueProblems = false;

                var isInThePast = value < DateTime.Today;
                if (isInThePast)
                {
                    this._hasValueProblems = true;
                    throw new ArgumentException(Text.ArgumentExceptionDateMustBeInFuture);
                }

                var maximumYear = 2099;
                var exceedsPossibleDate = value.Year > maximumYear;
                if (exceedsPossibleDate)
                {
                    this._hasValueProblems = true;
                    throw new ArgumentException(string.Format(Text.DateMustNotExceed, maximumYear));
                }

                if (value == this._newBatteryChangeDate)
                    return;

                this._newBatteryChangeDate = value;
                this.RaisePropertyChanged(nameof(this.NewBatteryChangeDate));
            }
        }

        #endregion

        private readonly IBalanceMaintenanceInfo _balanceMaintenanceInfo;
        private readonly IRecordService _recordService;
        protected readonly IBalance _balance;
        private readonly IEventNotifier _eventNotifier;

        public NextBatteryChangeActivity(IBalanceMaintenanceInfo balanceMaintenanceInfo, IRecordService recordService, IBalance balance, IEventNotifier eventNotifier)
        {
            this._balanceMaintenanceInfo = balanceMaintenanceInfo;
            this._recordService = recordService;
            this._balance = balance;
            this._eventNotifier = eventNotifier;
        }

        /// <summary>
        /// A connector failure while switching on becomes ConnectionRequiredException, and other
        /// failures there are ignored. Reading the current date maps connector failures the same
        /// way and wraps any other exception with the instrument-busy text. In both cases
        /// activation stops before the base activation.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                await this._balance.SwitchBalanceOnAsync(this.CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                // intentionally left blank
            }

            try
            {
                this.CurrentBatteryChangeDate = await this._balanceMaintenanceInfo.GetNextBatteryChangeDate(cancellationToken);
                // The default proposal is today plus five years. HasUnsavedData compares against
                // the same expression, so this starting value counts as unchanged.
                this.NewBatteryChangeDate = DateTime.Today.AddYears(5);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception exception)
            {
                throw new Exception(Text.InstrumentBusyInstruction, exception);
            }

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// In Error this only completes the activity, so a failed write is not retried. A connector
        /// failure while switching on publishes ConnectionRequiredEvent and returns with State
        /// unchanged. Otherwise the date is written first, and the record is started only after the
        /// write succeeds. A failure in either step sets Error and rethrows. On success Result is
        /// Passed, State is Finished and completion is raised.
        /// </summary>
        public async Task Finish()
        {
            if (this.State == NextBatteryChangeState.Error)
            {
                this.RaiseCompleted();
                return;
            }

            try
            {
                this.CurrentTask = this._balance.SwitchBalanceOnAsync(this.CancellationTokenSource.Token);
                await this.CurrentTask;
            }
            catch (ConnectorException)
            {
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
                return;
            }
            catch (Exception)
            {
                // intentionally left blank
            }

            this.State = NextBatteryChangeState.Downloading;
            try
            {
                this.CurrentTask = this._balanceMaintenanceInfo.SetNextBatteryChangeDate(this.NewBatteryChangeDate, this.CancellationTokenSource.Token);
                await this.CurrentTask;

                this._recordService.StartRecord(this.GetType().FullName);
                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:Data" });
                // A missing current date gives a null parameter value through ?.; both dates use
                // the current culture's short date format.
                formattedResult.AppendParameter(new Parameter { Key = "Balance:CurrentBatteryChangeDate", Value = this.CurrentBatteryChangeDate?.ToShortDateString() });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:NewBatteryChangeDate", Value = this.NewBatteryChangeDate.ToShortDateString() });
                this._recordService.AppendPart(formattedResult);
                this._recordService.FinishRecord();
            }
            catch (Exception)
            {
                this.State = NextBatteryChangeState.Error;
                throw;
            }

            this.Result = ExecutorResult.Passed;
            this.State = NextBatteryChangeState.Finished;
            this.RaiseCompleted();
        }

        /// <summary>
        /// True when the proposed date differs from today plus five years or the last entry was
        /// rejected. For example, picking today plus four years makes it true, and reselecting the
        /// five-year value makes it false again.
        /// </summary>
        public override bool HasUnsavedData =>
            (DateTime.Today.AddYears(5) != this.NewBatteryChangeDate)
            || this._hasValueProblems;
    }
}
