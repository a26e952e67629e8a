/*
 * Adapts the shared service date activity to the NineFocus device: it supplies the property
 * addresses for the last and next service dates, keeps the last date read-only and rejects a next
 * date that is not after it. A date read from the device is unboxed, with today as the fallback,
 * and a date written to it is tagged as UTC. On send, unless the frequency is Never, it writes the
 * remaining days until the next service and then the current user's display name as the contact.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.ServiceDate
{
    public class ServiceDateActivity : ServiceDateBaseActivity
    {
        /// <summary>
        /// Kept so SendDataToDevice can read the signed-in user's display name.
        /// </summary>
        private readonly ICore _core;

        public ServiceDateActivity(IRecordService recordService, ICore core, IDeviceCommunication deviceCommunication)
            : base(recordService, core, deviceCommunication)
        {
            this._core = core;
        }

        public override string Name
        {
            get { return AquariusText.SetServiceDateTitle; }
        }

        #region Overrides of ServiceDateBaseActivity

        protected override string PropertyAddressLastServiceDate
        {
            get
            {
                return NineFocusConstants.LastServiceDatePropertyAddress;
            }
        }

        protected override string PropertyAddressNextServiceDate
        {
            get
            {
                return NineFocusConstants.NextServiceDatePropertyAddress;
            }
        }

        protected override int MaxDays
        {
            get
            {
                return 5000;
            }
        }

        public override bool CanEditLastServiceDate
        {
            get
            {
                return false;
            }
        }

        protected override DateTime GetDateFromDeviceReply(object reply)
        {
            try
            {
                // Any reply that is not a boxed DateTime, null included, ends in the catch and
                // yields today's date.
                return (DateTime) reply;
            }
            catch
            {
                return DateTime.Today;
            }
        }

        protected override object GetDateObjectForSendingToDevice(DateTime date)
        {
            // Only the Kind changes; the clock value is sent as given, with no conversion from
            // local time.
            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        protected override void CheckNextServiceDateValue(DateTime dateTime)
        {
            // Equal dates are rejected too, so the next service date must be strictly later than
            // the last one.
            if (dateTime <= this.LastServiceDate)
            {
                throw new ServiceDateException(Text.ArgumentExceptionNextServiceDateNotBeforeLastServiceDate);
            }
        }

        protected override async Task SendDataToDevice()
        {
            if (this.SelectedFrequency != ServiceDateFrequency.Never)
            {
                // Whole days are counted from today at send time and truncated; for a next date
                // 365 days ahead, the device gets 365.
                int serviceLife = (NextServiceDate - DateTime.Today).Days;

                new Logger().Debug($"serviceLife value sent to device: {serviceLife}");

                await DeviceCommunication.SetProperty(CancellationTokenSource.Token, NineFocusConstants.ServiceLifePropertyAddress, serviceLife);
                string serviceContact = this._core.Session.User.DisplayName;
                await DeviceCommunication.SetProperty(this.CancellationTokenSource.Token, NineFocusConstants.ServiceContactPropertyAddress, serviceContact);
            }
        }

        protected override void CreateCustomerReportEntry()
        {
            CreateBinSectionReportEntry();
        }
        #endregion
    }
}
