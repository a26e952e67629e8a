/*
 * Lets the user confirm today's service date and choose the next one, checks both, and on Finish
 * writes them to the balance maintenance information and records them. Activation needs a
 * connected core and fills in two defaults: the last date becomes today, and the next date becomes
 * the end of the same month one year ahead. OnActivatedAsync then moves State to ready or error.
 * The LastServiceDate and NextServiceDate setters check each other, so the last date has to be set
 * before the next one. HasUnsavedData compares the current values with the defaults.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceDateActivity : BaseActivity
    {
        protected readonly IBalanceMaintenanceInfo _balanceMaintenanceInfo;
        protected readonly IRecordService _recordService;
        /// <summary>
        /// Used only to check the connection state at activation.
        /// </summary>
        protected readonly ICore _core;
        protected readonly IBalance _balance;
        /// <summary>
        /// Starts idle. ServiceDateGridVisibilityConverter shows the grid only when this is
        /// ReadyState.
        /// </summary>
        private ServiceDateActivityState _state = ServiceDateActivityState.IdleState;


        public override string Name => Properties.Text.ServiceDateTitle;

        public ServiceDateActivityState State
        {
            get { return _state; }
            protected set
            {
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged();
            }
        }

        private System.DateTime _lastServiceDate;

        /// <summary>
        /// End-of-month default computed at activation; HasUnsavedData compares NextServiceDate
        /// against it.
        /// </summary>
        private System.DateTime _proposedNextServiceDate;

        /// <summary>
        /// Stays MinValue until first set, which the LastServiceDate setter treats as no next date
        /// yet.
        /// </summary>
        private System.DateTime _nextServiceDate;


        public ServiceDateActivity(IBalanceMaintenanceInfo balanceMaintenanceInfo, IRecordService recordService,
            ICore core, IBalance balance)
        {
            if (balanceMaintenanceInfo == null)
                throw new ArgumentNullException(nameof(balanceMaintenanceInfo));
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            _balanceMaintenanceInfo = balanceMaintenanceInfo;
            _recordService = recordService;
            _core = core;
            _balance = balance;
        }


        public DateTime LastServiceDate
        {
            get { return _lastServiceDate; }
            set
            {
                // Only dates within ten days either side of today are accepted. A value later than
                // Today+10 fails here, and one earlier than Today-10 fails below with the same
                // message.
                if (value > System.DateTime.Today.AddDays(10))
                {
                    throw
                        new System.ArgumentException(Properties.Text
                            .ArgumentExceptionLastServiceDateTodayPlusMinusTenDays);
                }
                // value.AddDays(10) < Today means value < Today-10, so a date exactly ten days
                // back is still allowed.
                if (value.AddDays(10) < System.DateTime.Today)
                {
                    throw
                        new System.ArgumentException(Properties.Text
                            .ArgumentExceptionLastServiceDateTodayPlusMinusTenDays);
                }
                // The last date may not be later than a next date that is already set. MinValue,
                // as on first activation, skips this check.
                if (value > _nextServiceDate && _nextServiceDate != System.DateTime.MinValue)
                {
                    throw new ServiceDateException(Properties.Text
                        .ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
                }
                _lastServiceDate = value;
                RaisePropertyChanged();
                // HasUnsavedData depends on this value, so its change is announced as well.
                RaisePropertyChanged("HasUnsavedData");
            }
        }

        public DateTime NextServiceDate
        {
            get { return _nextServiceDate; }
            set
            {
                // The next date must be strictly after the current last date, so an equal date
                // throws too; set LastServiceDate first.
                if (value <= _lastServiceDate)
                {
                    throw new ServiceDateException(Properties.Text
                        .ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
                }
                _nextServiceDate = value;
                RaisePropertyChanged();
                RaisePropertyChanged("HasUnsavedData");
            }
        }

        /// <summary>
        /// Any exception from the base activation is swallowed and turned into ErrorState; only a
        /// clean run reaches ReadyState.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                await base.OnActivatedAsync(cancellationToken);
                State = ServiceDateActivityState.ReadyState;
            }
            catch (Exception)
            {
                State = ServiceDateActivityState.ErrorState;
            }
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Throws ConnectionRequiredException before any date is touched when the core is not
            // connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            // The last date goes first because the NextServiceDate setter rejects values that are
            // not after it.
            LastServiceDate = System.DateTime.Today;
            var nextServiceDate = System.DateTime.Today.AddYears(1);
            // The default is the last day of the month one year from today. AddYears keeps the
            // month and DaysInMonth gives its final day, so a today in a 30-day month becomes day
            // 30 of that month next year, and 29 February becomes 28 February after AddYears
            // clamps the day.
            var lastDay = System.DateTime.DaysInMonth(nextServiceDate.Year, nextServiceDate.Month);
            _proposedNextServiceDate = new System.DateTime(nextServiceDate.Year, nextServiceDate.Month, lastDay);
            // Assigning the proposal itself makes HasUnsavedData false right after activation.
            NextServiceDate = _proposedNextServiceDate;
            RaisePropertyChanged("HasUnsavedData");
            return Task.FromResult(0);
        }

        public virtual async Task Finish()
        {
            // LoadDateState shows for at least a second before any write. The delay uses the
            // activity's token, so it throws on cancellation.
            State = ServiceDateActivityState.LoadDateState;
            await Task.Delay(1000, CancellationTokenSource.Token);
            // Each device call is published through CurrentTask before it is awaited. The last
            // date is written before the next one.
            CurrentTask = _balanceMaintenanceInfo.SetLastServiceDate(LastServiceDate, CancellationTokenSource.Token);
            await CurrentTask;

            CurrentTask = _balanceMaintenanceInfo.SetNextServiceDate(NextServiceDate, CancellationTokenSource.Token);
            await CurrentTask;
            // The record holds the title and both dates as short date strings in the current
            // culture.
            var result = new FormattedResult();
            result.AppendTitle(new Title {Key = "Balance:ServiceDateTitle"});
            result.AppendParameter(new Parameter {Key = "Balance:TodaysServiceDate", Value = LastServiceDate.ToShortDateString()});
            result.AppendParameter(new Parameter {Key = "Balance:NextServiceDate", Value = NextServiceDate.ToShortDateString()});

            // StartRecord, AppendPart and FinishRecord run in that order, keyed by the activity
            // type's full name.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(result);
            _recordService.FinishRecord();

            // Reached only if both writes and the record succeed. An exception in any step leaves
            // Result unset and skips RaiseCompleted.
            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        public override bool HasUnsavedData
        {
            // True when the last date is not today or the next date differs from the activation
            // proposal; both setters raise a notification for this property.
            get { return System.DateTime.Today != LastServiceDate || _proposedNextServiceDate != NextServiceDate; }
        }
    }
}
