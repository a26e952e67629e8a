using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate
{
    /// <summary>
    /// Base of the steps that set the service dates of a device: today as last service date and a
    /// next service date, proposed one year ahead (last day of that month) or derived from the chosen
    /// frequency. Finishing writes both dates to the device properties at the addresses the derived
    /// class names (a null address is not written), then the device specific data
    /// (<see cref="SendDataToDevice"/>), and records the dates.
    /// </summary>
    public abstract class ServiceDateBaseActivity : BaseActivity, IReportActivity
    {
        private readonly IRecordService _recordService;
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private ICustomerReportFileHandler _customerReportFileHandler;
        private ServiceDateActivityState _state = ServiceDateActivityState.IdleState;
        private ServiceDateFrequency _selectedFrequency;
        private DateTime _lastServiceDate;
        private DateTime _nextServiceDate;

        /// <summary>
        /// The next service date proposed when the step started; a different next date counts as
        /// unsaved data.
        /// </summary>
        protected DateTime _proposedNextServiceDate;

        #region Abstract and virtual members

        /// <summary>
        /// Gets the address of the device property that holds the last service date; null when the
        /// derived class writes it itself.
        /// </summary>
        protected abstract string PropertyAddressLastServiceDate { get; }

        /// <summary>
        /// Gets the address of the device property that holds the next service date; null when the
        /// derived class writes it itself.
        /// </summary>
        protected abstract string PropertyAddressNextServiceDate { get; }

        /// <summary>
        /// Gets the largest number of days from today the next service date may lie ahead.
        /// </summary>
        protected abstract int MaxDays { get; }

        /// <summary>
        /// Gets a value whether the user may change the last service date.
        /// </summary>
        public virtual bool CanEditLastServiceDate => true;

        /// <summary>
        /// Converts the reply of the device to a date.
        /// </summary>
        protected abstract DateTime GetDateFromDeviceReply(object reply);

        /// <summary>
        /// Converts a date to the value the device property takes.
        /// </summary>
        protected abstract object GetDateObjectForSendingToDevice(DateTime date);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateBaseActivity"/> class for devices
        /// whose derived class reads and writes the dates itself.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="core">The core.</param>
        protected ServiceDateBaseActivity(IRecordService recordService, ICore core)
        {
            if (recordService == null)
                throw new ArgumentNullException(nameof(recordService));
            if (core == null)
                throw new ArgumentNullException(nameof(core));

            _recordService = recordService;
            _core = core;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateBaseActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="core">The core.</param>
        /// <param name="deviceCommunication">The communication with the device.</param>
        protected ServiceDateBaseActivity(IRecordService recordService, ICore core, IDeviceCommunication deviceCommunication)
            : this(recordService, core)
        {
            if (deviceCommunication == null)
                throw new ArgumentNullException(nameof(deviceCommunication));

            _deviceCommunication = deviceCommunication;
        }

        /// <summary>
        /// Gets the communication with the device; null when the derived class talks to the device
        /// itself.
        /// </summary>
        protected IDeviceCommunication DeviceCommunication => _deviceCommunication;

        /// <summary>
        /// Gets the core.
        /// </summary>
        protected ICore Core => _core;

        /// <summary>
        /// Gets the state of the step.
        /// </summary>
        public ServiceDateActivityState State
        {
            get { return _state; }
            protected set
            {
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Gets or sets the last service date.
        /// </summary>
        public DateTime LastServiceDate
        {
            get { return _lastServiceDate; }
            set
            {
                _lastServiceDate = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasUnsavedData));
            }
        }

        /// <summary>
        /// Gets or sets the next service date. A date that <see cref="CheckNextServiceDateValue"/>
        /// rejects throws <see cref="ArgumentException"/> and is not stored.
        /// </summary>
        public DateTime NextServiceDate
        {
            get { return _nextServiceDate; }
            set
            {
                CheckNextServiceDateValue(value);
                _nextServiceDate = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasUnsavedData));
            }
        }

        /// <summary>
        /// Gets or sets the service frequency. Choosing a frequency sets the next service date that
        /// far after the last service date.
        /// </summary>
        public ServiceDateFrequency SelectedFrequency
        {
            get { return _selectedFrequency; }
            set
            {
                if (value == _selectedFrequency) return;
                _selectedFrequency = value;
                RaisePropertyChanged();
                switch (value)
                {
                    case ServiceDateFrequency.InOneYear:
                        NextServiceDate = LastServiceDate.AddYears(1);
                        break;
                    case ServiceDateFrequency.InSixMonths:
                        NextServiceDate = LastServiceDate.AddMonths(6);
                        break;
                    case ServiceDateFrequency.InThreeMonths:
                        NextServiceDate = LastServiceDate.AddMonths(3);
                        break;
                }
            }
        }

        /// <inheritdoc />
        public override bool HasUnsavedData
        {
            get { return DateTime.Today != LastServiceDate || _proposedNextServiceDate != NextServiceDate; }
        }

        /// <inheritdoc />
        public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
        {
            _customerReportFileHandler = customerReportFileHandler;
        }

        /// <summary>
        /// Proposes today as last service date and the last day of the month one year ahead as next
        /// service date; with a device communication the next date stored on the device is shown
        /// when it lies ahead.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                LastServiceDate = DateTime.Today;
                var nextYear = DateTime.Today.AddYears(1);
                _proposedNextServiceDate = new DateTime(nextYear.Year, nextYear.Month, DateTime.DaysInMonth(nextYear.Year, nextYear.Month));
                if (DeviceCommunication != null && PropertyAddressNextServiceDate != null)
                {
                    var nextOnDevice = GetDateFromDeviceReply(await DeviceCommunication.GetProperty(cancellationToken, PropertyAddressNextServiceDate));
                    if (nextOnDevice > DateTime.Today && nextOnDevice <= DateTime.Today.AddDays(MaxDays))
                    {
                        _proposedNextServiceDate = nextOnDevice.Date;
                    }
                }
                NextServiceDate = _proposedNextServiceDate;
                RaisePropertyChanged(nameof(HasUnsavedData));
            }
            catch (Exception)
            {
                State = ServiceDateActivityState.Error;
            }
        }

        /// <summary>
        /// Once the dates are shown the step is ready, unless reading them failed.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            if (State == ServiceDateActivityState.IdleState)
            {
                State = ServiceDateActivityState.ReadyState;
            }
        }

        /// <summary>
        /// Writes the dates to the device, records them, adds the customer report entry and completes
        /// the step. A failure ends in the error state.
        /// </summary>
        public virtual async Task Finish()
        {
            State = ServiceDateActivityState.LoadDateState;
            try
            {
                if (DeviceCommunication != null)
                {
                    if (PropertyAddressLastServiceDate != null)
                    {
                        await DeviceCommunication.SetProperty(CancellationTokenSource.Token, PropertyAddressLastServiceDate, GetDateObjectForSendingToDevice(LastServiceDate));
                    }
                    if (PropertyAddressNextServiceDate != null && SelectedFrequency != ServiceDateFrequency.DoNotLoad)
                    {
                        await DeviceCommunication.SetProperty(CancellationTokenSource.Token, PropertyAddressNextServiceDate, GetDateObjectForSendingToDevice(NextServiceDate));
                    }
                }
                await SendDataToDevice();

                CreateRecord();
                Result = ExecutorResult.Passed;
                CreateCustomerReportEntry();
                State = ServiceDateActivityState.Finished;
                RaiseCompleted();
            }
            catch (Exception)
            {
                Result = ExecutorResult.Failed;
                State = ServiceDateActivityState.ErrorState;
            }
        }

        /// <summary>
        /// Checks a next service date: it must lie after the last service date and not more than
        /// <see cref="MaxDays"/> days from today.
        /// </summary>
        /// <param name="dateTime">The date to check.</param>
        /// <exception cref="ArgumentException">The date is not allowed.</exception>
        protected virtual void CheckNextServiceDateValue(DateTime dateTime)
        {
            if (dateTime <= LastServiceDate)
            {
                throw new ArgumentException(CommonBaseClassesText.NextServiceDateNotAfterLastServiceDate);
            }
            if (dateTime > DateTime.Today.AddDays(MaxDays))
            {
                throw new ArgumentException(string.Format(CommonBaseClassesText.NextServiceDateTooFarAhead, MaxDays));
            }
        }

        /// <summary>
        /// Writes the device specific data after the dates (e.g. service life and contact). Nothing
        /// by default.
        /// </summary>
        protected virtual Task SendDataToDevice()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Records the last and next service dates.
        /// </summary>
        protected virtual void CreateRecord()
        {
            var result = new FormattedResult();
            result.AppendTitle(new Title { Key = "Balance:ServiceDateTitle" });
            result.AppendParameter(new Parameter { Key = "Balance:TodaysServiceDate", Value = LastServiceDate.ToShortDateString() });
            result.AppendParameter(new Parameter { Key = "Balance:NextServiceDate", Value = NextServiceDate.ToShortDateString() });
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(result);
            _recordService.FinishRecord();
        }

        /// <summary>
        /// Adds the dates to the customer report, as a table in the section of
        /// <see cref="CreateSection"/>. Nothing is added without a customer report file handler.
        /// </summary>
        protected virtual void CreateCustomerReportEntry()
        {
            if (_customerReportFileHandler == null)
            {
                return;
            }
            var section = CreateSection();
            ICustomerReportItem table = TableBuilder.createTable("ServiceDate", Name, " ", CommonBaseClassesText.ServiceDate);
            TableBuilder.addDataRowToTable(table, "", "", CommonBaseClassesText.LastServiceDate, LastServiceDate.ToShortDateString());
            TableBuilder.addDataRowToTable(table, "", "", CommonBaseClassesText.NextServiceDate, NextServiceDate.ToShortDateString());
            section.addChild(ref table);
            _customerReportFileHandler.AddDataToFile(section);
        }

        /// <summary>
        /// Adds the dates to the report of a workflow as entry of this step (keys LastServiceDate and
        /// NextServiceDate). Nothing is added without a customer report file handler.
        /// </summary>
        protected void CreateBinSectionReportEntry()
        {
            if (_customerReportFileHandler == null)
            {
                return;
            }
            var binSection = new BinSection(this);
            binSection.AddKeyValue("LastServiceDate", LastServiceDate.ToString("yyyy-MM-dd"), EValueType.Date);
            binSection.AddKeyValue("NextServiceDate", NextServiceDate.ToString("yyyy-MM-dd"), EValueType.Date);
            _customerReportFileHandler.AddDataToFile(binSection);
        }

        /// <summary>
        /// Creates the customer report section the dates are added to.
        /// </summary>
        protected virtual Section CreateSection()
        {
            return new Section(GetType().Name, Name, Result.ToString());
        }
    }
}
