/*
 * Aquarius version of the service-date step. It supplies the device addresses for the last and
 * next service dates and a limit of 10000 days, turns device replies into dates, and checks a
 * chosen next date. Dates are sent to the device labeled as UTC. When a service frequency is
 * chosen, sending the data also writes the remaining service life in days and the logged-in user's
 * display name as service contact.
 */
using PRIRONOR.Lars3.Balance.Inspection;
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceDate
{
    /// <summary>
    /// Activity to set the service date in an Aquarius.
    /// </summary>
    public class ServiceDateActivity : ServiceDateBaseActivity
    {
        /// <summary>
        /// Kept so that the session user's name can be read at send time.
        /// </summary>
        private readonly ICore _core;

        /// <inheritdoc />
        public override string Name => AquariusText.SetServiceDateTitle;

        /// <inheritdoc />
        protected override string PropertyAddressLastServiceDate => AquariusConstants.LastServiceDatePropertyAddress;

        /// <inheritdoc />
        protected override string PropertyAddressNextServiceDate => AquariusConstants.NextServiceDatePropertyAddress;

        /// <inheritdoc />
        protected override int MaxDays => 10000;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateActivity"/> class.
        /// </summary>
        /// <param name="recordService">Record service to write to record.</param>
        /// <param name="core">Core to get context and shared properties.</param>
        /// <param name="deviceCommunication">Device communication to send commands to the device.</param>
        public ServiceDateActivity(
            IRecordService recordService,
            ICore core,
            IDeviceCommunication deviceCommunication)
        : base(recordService, core, deviceCommunication)
        {
            _core = core;
        }

        /// <inheritdoc />
        protected override DateTime GetDateFromDeviceReply(object reply)
        {
            try
            {
                // A reply that is not a boxed DateTime, including null, falls back to today
                // instead of failing the read.
                return (DateTime)reply;
            }
            catch
            {
                return DateTime.Today;
            }
        }

        /// <inheritdoc />
        protected override object GetDateObjectForSendingToDevice(DateTime date)
        {
            // SpecifyKind only relabels the value as UTC; the clock value is kept as is, without
            // any time-zone conversion.
            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        /// <inheritdoc />
        protected override void CheckNextServiceDateValue(DateTime dateTime)
        {
            // A date equal to the last service date is rejected too; the next date must be
            // strictly later.
            if (dateTime <= LastServiceDate)
            {
                throw new ServiceDateException(Text.ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
            }

            // The upper bound counts from today, not from the last service date. With MaxDays
            // 10000, today plus 10000 days passes, but one day more throws.
            if (DateTime.Compare(dateTime, DateTime.Today.AddDays(MaxDays)) > 0)
            {
                throw new ServiceDateException(
                    string.Format(AquariusText.NotMoreThanXDaysFromServiceDateAllowed, MaxDays));
            }
        }

        /// <inheritdoc />
        protected override async Task SendDataToDevice()
        {
            if (SelectedFrequency != ServiceDateFrequency.None)
            {
                // Whole days from today to the next date, truncated by TimeSpan.Days; for example,
                // a next date 30 days after today sends 30. With no frequency selected, nothing is
                // written.
                var serviceLifeForDevice = NextServiceDate.Subtract(DateTime.Today).Days;
                new Logger().Debug($"serviceLife value sent to device: {serviceLifeForDevice}");

                await DeviceCommunication.SetProperty(
                    CancellationTokenSource.Token,
                    AquariusConstants.ServiceLifePropertyAddress,
                    serviceLifeForDevice);

                // The service contact is the logged-in session user's display name, sent after the
                // service life.
                var serviceContact = _core.Session.User.DisplayName;
                await DeviceCommunication.SetProperty(
                    CancellationTokenSource.Token,
                    AquariusConstants.ServiceContactPropertyAddress,
                    serviceContact);
            }
        }
    }
}
