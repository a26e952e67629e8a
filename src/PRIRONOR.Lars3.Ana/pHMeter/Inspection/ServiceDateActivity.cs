using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using Prism.Commands;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

using Native = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    /// <summary>
    /// Activity in which a pHMeter device's service date is set
    /// </summary>
    public class ServiceDateActivity : BaseActivity
    {
        /// <summary>
        /// Logger using an implementation-independent interface
        /// </summary>
        private static readonly ILogger logger = new Logger();

        /// <summary>
        /// Service interface to the SDC/RDS record component
        /// </summary>
        protected readonly IRecordService _recordService;

        /// <summary>
        /// Core object that facilitates access to services the Client offers
        /// </summary>
        private readonly ICore _core;
        
        /// <summary>
        /// Indicator whether the device has a next service date - false, if it works only using 'last service date'
        /// </summary>
        public bool HasNextServiceDate;

        /// <summary>
        /// Indicator for errors at saving the service dates
        /// </summary>
        public ServiceDateErrorState ErrorState;

        /// <summary>
        /// Shown as the step title in the activity frame; the text comes from the shared Balance
        /// resources, not the pH meter ones.
        /// </summary>
        public override string Name { get { return Native.ServiceDateTitle; } }
        /// <summary>
        /// Changes only raise "State" when the value differs, so setting the same state twice does
        /// not re-evaluate the view model's instruction or the proceed command.
        /// </summary>
        public ServiceDateActivityState State
        {
            get { return _state; }
            protected set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Device for access to the pH meter
        /// </summary>
        private IpHMeterDevice _device;

        /// <summary>
        /// Device for access to the pH meter
        /// </summary>
        public IpHMeterDevice Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Backing field for LastServiceDate
        /// </summary>
        private DateTime _lastServiceDate;

        /// <summary>
        /// Next service date proposed when the activity is activated
        /// </summary>
        private DateTime _proposedNextServiceDate;

        /// <summary>
        /// Backing field for NextServiceDate
        /// </summary>
        private DateTime _nextServiceDate;

        private ServiceDateActivityState _state = ServiceDateActivityState.IdleState;

        /// <summary>
        /// Activity that sets a pHMeter device's service date
        /// </summary>
        public ServiceDateActivity(IRecordService recordService, ICore core, IpHMeterDevice device)
        {
            // The record service is not checked for null here, so a null one only fails later when
            // Finish writes the record.
            if (core == null)
                throw new ArgumentNullException("core");
            if (device == null)
                throw new ArgumentNullException("device");
            _recordService = recordService;
            _core = core;
            _device = device;
        }

        /// <summary>
        /// current date of the last maintenance
        /// </summary>
        /// <remarks>We expect the formatting to be defined by the vendor, so we don't have an
        /// output converter for this property</remarks>
        public DateTime LastServiceDate
        {
            get { return _lastServiceDate; }
            set
            {
                // A new value clears a previous device rejection of this date, so the view no
                // longer shows that error instruction once the user edits it.
                if (ErrorState == ServiceDateErrorState.InvalidLastServiceDate)
                {
                    ErrorState = ServiceDateErrorState.NoError;
                }
                // Only dates within ten days of today are accepted, e.g. with today as the 10th,
                // the 1st fails (1 + 10 < 10) and the 20th passes (not later than the 20th).
                if (value > DateTime.Today.AddDays(10))
                {
                    throw new ArgumentException(Native.ArgumentExceptionLastServiceDateTodayPlusMinusTenDays);
                }
                if (value.AddDays(10) < DateTime.Today)
                {
                    throw new ArgumentException(Native.ArgumentExceptionLastServiceDateTodayPlusMinusTenDays);
                }

                // MinValue means the next date has not been primed yet; on first activation the
                // last date is set before the next date exists, and this check must not reject it.
                if (value > _nextServiceDate && _nextServiceDate != DateTime.MinValue)
                {
                    throw new ServiceDateException(Native.ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
                }

                // The field is stored only after all checks pass, so a thrown exception leaves the
                // previous date in place for the validation layer to report.
                _lastServiceDate = value;
                RaisePropertyChanged("LastServiceDate");
                RaisePropertyChanged("HasUnsavedData");
            }
        }

        /// <summary>
        /// current date of the next maintenance
        /// </summary>
        /// <remarks>We expect the formatting to be defined by the vendor, so we don't have an
        /// output converter for this property</remarks>
        public DateTime NextServiceDate
        {
            get { return _nextServiceDate; }
            set
            {
                // Clears a stored device rejection of the next date as soon as the user picks
                // another one.
                if (ErrorState == ServiceDateErrorState.InvalidNextServiceDate)
                {
                    ErrorState = ServiceDateErrorState.NoError;
                }

                // The next date must be strictly after the last date; an equal date is rejected as
                // well.
                if (value <= _lastServiceDate)
                {
                    throw new ServiceDateException(Native.ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
                }

                _nextServiceDate = value;
                RaisePropertyChanged("NextServiceDate");
                RaisePropertyChanged("HasUnsavedData");
            }
        }

        /// <summary>
        /// Called when this activity has been activated
        /// </summary>
        /// <remarks>
        /// This initializes today's and next service date by calling <see cref="OnActivateAsync"/> and
        /// only switches to the "ready" state at the end of the activation. This way views are first
        /// initialized with the correct data when switching to the state which shows the data.</remarks>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                await base.OnActivatedAsync(cancellationToken);
                State = ServiceDateActivityState.ReadyState;
            }
            catch (System.Exception)
            {
                State = ServiceDateActivityState.Error;
            }
        }

        /// <summary>
        /// Called when this activity is activated
        /// </summary>
        /// <remarks>
        /// Primes the current date and next service date for the ui to show something even before
        /// the 'NextService' command checked for a real next service date. Also the ui binds before
        /// the 'NextService' command returns.</remarks>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            // The last date is set before the next date because the next date setter compares
            // against it; the reverse order would compare against an unset value.
            LastServiceDate = DateTime.Today;

            // Proposes the last day of the same month one year ahead, e.g. today 15 March 2024
            // gives 31 March 2025, and 29 February 2024 gives 28 February 2025.
            var date = DateTime.Today.AddYears(1);
            var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            // Kept separately so HasUnsavedData can tell whether the user moved away from this
            // proposal.
            _proposedNextServiceDate = new DateTime(date.Year, date.Month, daysInMonth);
            NextServiceDate = _proposedNextServiceDate;
            RaisePropertyChanged("HasUnsavedData");
            // The probe runs after the dates are primed so the view already has values to bind
            // while the device answers.
            HasNextServiceDate = await CheckNextServiceDate(cancellationToken);
        }

        /// <summary>
        /// Any failure of the read, including a timeout or cancellation, is taken to mean the
        /// device has no next service date.
        /// </summary>
        protected virtual async Task<bool> CheckNextServiceDate(CancellationToken cancellationToken)
        {
            try
            {
                await _device.GetNextServiceAsync(cancellationToken);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Called when the user decides to continue after verifying his settings
        /// </summary>
        public virtual async Task Finish()
        {
            // Leaving the ready state disables the proceed command, so a second click cannot start
            // another save while this one runs.
            State = ServiceDateActivityState.LoadDateState;
            ErrorState = ServiceDateErrorState.NoError;

            // delayed to get a bit eye candy
            await Task.Delay(1000, CancellationTokenSource.Token);
            // The last date is written first; the next date is only sent when that succeeded and
            // the device supports it.
            await SetLastServiceDate(CancellationTokenSource.Token);
            if (ErrorState == ServiceDateErrorState.NoError && HasNextServiceDate)
            {
                await SetNextServiceDate(CancellationTokenSource.Token);
            }
            // On a device rejection the activity returns to ready so the user can correct the
            // date, and no record is written.
            if (ErrorState != ServiceDateErrorState.NoError)
            {
                State = ServiceDateActivityState.ReadyState;
                return;
            }

            var formattedResult = new FormattedResult();

            formattedResult.AppendTitle(new Title { Key = "Balance:ServiceDateTitle" });
            formattedResult.AppendParameter(new Parameter { Key = "Balance:TodaysServiceDate", Value = LastServiceDate.ToShortDateString() });
            if (HasNextServiceDate)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:NextServiceDate", Value = NextServiceDate.ToShortDateString() });
            }
            // The record is only written after both dates were accepted by the device.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(null);

            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        /// <summary>
        /// Sets the last service date on the Ana device
        /// </summary>
        protected async Task SetLastServiceDate(CancellationToken cancellationToken)
        {
            try
            {
                // The activity's own token source is used rather than the parameter, so cancelling
                // the activity cancels the write.
                await _device.SetLastServiceDate(LastServiceDate, CancellationTokenSource.Token);
            }
            catch (CommandFailedException ex)
            {
                logger.Error(ex.Message);
                // A rejected command is turned into an error state instead of an exception so
                // Finish can return to the ready state; other exceptions propagate to the caller.
                ErrorState = ServiceDateErrorState.InvalidLastServiceDate;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

        }

        /// <summary>
        /// Sets the next service date on the Ana device
        /// </summary>
        protected async Task SetNextServiceDate(CancellationToken cancellationToken)
        {
            try
            {
                await _device.SetNextServiceDate(NextServiceDate, CancellationTokenSource.Token);
            }
            catch (CommandFailedException ex)
            {
                logger.Error(ex.Message);
                // Stored as its own error state so the view can tell the user which of the two
                // dates the device refused.
                ErrorState = ServiceDateErrorState.InvalidNextServiceDate;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Indicator whether user made changes to LastServiceDate or NextServiceDate
        /// </summary>
        public override bool HasUnsavedData
        {
            // True as soon as either date differs from what activation primed, i.e. today and the
            // proposed next date.
            get { return DateTime.Today != LastServiceDate || _proposedNextServiceDate != NextServiceDate; }
        }
    }

    /// <summary>
    /// Converts from and to objects of type ServiceDateActivityState and DataGridVisibility
    /// </summary>
    public class ServiceDateGridVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts from an object of type ServiceDateActivityState to an object of type DataGridVisibility
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType">the type to convert to</param>
        /// <param name="parameter">optionally an additional parameter for the conversion</param>
        /// <param name="culture">the culture used for the conversion</param>
        /// <returns>an object converted from the input if possible, null otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null state, e.g. before the binding has a source, hides the grid.
            if (value != null)
            {
                ServiceDateActivityState state = (ServiceDateActivityState)value;
                if (state == ServiceDateActivityState.ReadyState)
                {
                    // The grid is shown only in the ready state, so the dates cannot be edited
                    // while saving or after an error.
                    return "Visible";
                }
                return "Collapsed";
            }
            return "Collapsed";
        }

        /// <summary>
        /// One-way conversion only; the grid visibility never writes back to the state.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
