/*
 * Service date step for this device: it reads the last service date, proposes a next date and
 * writes both back through the device communication interface. Activation requires a connected
 * core. It then reads the last date and sets the proposal to the last day of the month one year
 * from today. Dates are sent as day.month.year strings, parsed on read and formatted the same way
 * on write, and unreadable replies fall back to today.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ServiceDate
{
    public class ServiceDateActivity : ServiceDateBaseActivity
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ICore _core;
        private readonly IInMotionCommunication _inMotionCommunication;

        public ServiceDateActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(recordService, core)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
        }

        public override string Name { get { return Balance.Properties.Text.ServiceDateTitle; } }
        protected override string PropertyAddressLastServiceDate { get { return null; } }
        protected override string PropertyAddressNextServiceDate { get { return null; } }
        protected override int MaxDays { get { return 10000; } }

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Checked before the try, so a missing connection throws out of activation instead of
            // setting the Error state.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();
            try
            {
                //Previous service date
                string strLastService = await _inMotionCommunication.GetLastServiceDateAsync(cancellationToken);
                LastServiceDate = GetDateFromDeviceReply(strLastService);

                //Proposed new service date: 1 year from now, but last day of the month.
                var setDatePlus1Y = DateTime.Today.AddYears(1);
                // The proposal is the last day of the month one year ahead, whatever today's day
                // number is; if that month has 30 days, the day becomes 30. It is built at
                // midnight with Utc kind.
                var daysInMonth = DateTime.DaysInMonth(setDatePlus1Y.Year, setDatePlus1Y.Month);
                _proposedNextServiceDate = new DateTime(setDatePlus1Y.Year, setDatePlus1Y.Month, daysInMonth, 0, 0, 0, DateTimeKind.Utc);
                NextServiceDate = _proposedNextServiceDate;

                // The proposal has just been set, so listeners re-read HasUnsavedData.
                RaisePropertyChanged("HasUnsavedData");

                //Read the next service date currently stored on the device.
                string strNextService = await _inMotionCommunication.GetNextServiceDateAsync(CancellationTokenSource.Token);
                var nextServiceFromDevice = GetDateFromDeviceReply(strNextService);

                Logger.Debug($"Next service date from device: {nextServiceFromDevice}");
            }
            catch
            {
                // Any exception from the device calls ends here in the Error state and is not
                // rethrown.
                State = ServiceDateActivityState.Error;
            }
        }

        /// <summary>
        /// Writes the next date first, then today as the last service date. Both use the pattern
        /// that GetDateFromDeviceReply parses.
        /// </summary>
        protected override async Task SendDataToDevice()
        {
            var nextService = GetDateObjectForSendingToDevice(NextServiceDate);
            Logger.Debug($"NextServiceDate value sent to device: {nextService}");
            await _inMotionCommunication.SetNextServiceDateAsync(CancellationTokenSource.Token, (string)GetDateObjectForSendingToDevice(NextServiceDate));
            await _inMotionCommunication.SetLastServiceDateAsync(CancellationTokenSource.Token, (string)GetDateObjectForSendingToDevice(DateTime.Today));
        }

        /// <summary>
        /// Only an exact two-digit day, two-digit month and four-digit year separated by dots will
        /// parse. Null, a non-string reply or any other form yields today.
        /// </summary>
        protected override DateTime GetDateFromDeviceReply(object reply)
        {
            DateTime date;
            try
            {
                date = DateTime.ParseExact((string)reply, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                date = date.Date;
            }
            catch
            {
                date = DateTime.Today;
            }
            return date;
        }

        protected override object GetDateObjectForSendingToDevice(DateTime date)
        {
            return date.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Report section with an empty title and the current Result as its outcome.
        /// </summary>
        protected override Section CreateSection()
        {
            return new Section(InMotionActivity.NextServiceDate.ToString(), "", Result.ToString());
        }
    }
}
