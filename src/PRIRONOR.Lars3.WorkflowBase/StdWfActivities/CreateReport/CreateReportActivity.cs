/*
 * Runs the report-creation step of a workflow as a small state machine. Each call to ProceedAsync
 * moves the state from WaitForCreating through Creating to Created or CreatingFailed, and the next
 * call finishes. Texts and visibility flags come from the configuration object, which
 * SetConfiguration replaces; a configuration without permission sets UserHasNoRights before the
 * first proceed. The remark and next service date go into the report file through the handler
 * given to SetCustomerReportFileHandler. On finishing they are also written as a record through
 * the record service before completion is raised.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport
{
    public class CreateReportActivity : BaseActivity, IReportActivity
    {
        /// <summary>
        /// Gets the text of the activity.
        /// This text will be shown as part of the ActiveActivity.
        /// </summary>
        public override string Name
        {
            get { return _configuration.Name; }
        }
        public string WaitForCreationInstructionText
        {
            get { return _configuration.WaitForCreationInstructionText; }
        }
        public string CreatingInstructionText
        {
            get { return _configuration.CreatingInstructionText; }
        }
        public string CreatedInstructionText
        {
            get { return _configuration.CreatedInstructionText; }
        }
        public string CreatingFailedInstructionText
        {
            get { return _configuration.CreatingFailedInstructionText; }
        }
        public string UserHasNoRightsInstructionText
        {
            get { return _configuration.NoPermissionInstructionText; }
        }
        public string FinishedInstructionText
        {
            get { return _configuration.FinishedInstructionText; }
        }
        public string ProceedLabelCreated
        {
            get { return _configuration.ProceedLabelCreated; }
        }
        public string ProceedLabelDefault
        {
            get { return _configuration.ProceedLabelDefault; }
        }
        public string InstructionTitle
        {
            get { return _configuration.InstructionTitle; }
        }
        public string InstructionClickNext
        {
            get { return _configuration.InstructionClickNext; }
        }
        public string InstructionGoToDsm
        {
            get { return _configuration.InstructionGoToDsm; }
        }
        public bool IsNextServiceDateVisible
        {
            get { return _configuration.IsServiceDateVisible; }
        }
        private DateTime? _nextServiceDate;
        /// <summary>
        /// The default is computed on the first read and cached: the last day of the same month one
        /// year ahead. From the 10th of March it gives the 31st of March next year; from 29
        /// February, AddYears gives 28 February and the month end is the 28th.
        /// </summary>
        public DateTime NextServiceDate
        {
            get
            {
                if (!_nextServiceDate.HasValue)
                {
                    DateTime inOneYear = DateTime.Today.AddYears(1);
                    var lastDayInMonth = DateTime.DaysInMonth(inOneYear.Year, inOneYear.Month);
                    _nextServiceDate = new DateTime(inOneYear.Year, inOneYear.Month, lastDayInMonth);
                }
                return _nextServiceDate.Value;
            }
            set
            {
                // Writes are silently dropped while the date is hidden, so the default stays in
                // place.
                if (!IsNextServiceDateVisible)
                {
                    return;
                }
                // Today itself is rejected; only dates strictly after today pass.
                if (value <= DateTime.Today)
                {
                    throw new ArgumentException(WorkflowBaseText.ArgumentExceptionDateMustBeInFuture);
                }
                if (!Equals(value, _nextServiceDate))
                {
                    _nextServiceDate = value;
                    RaisePropertyChanged("NextServiceDate");
                }
            }
        }
        public bool IsRemarkVisible
        {
            get { return _configuration.IsRemarkVisible; }
        }
        private String _remark = "";
        /// <summary>
        /// Starts as an empty string, not null. Each new value goes through CheckInputValue with
        /// 300 before it is stored, and the change is announced only when the text differs.
        /// </summary>
        public virtual String Remark
        {
            get { return _remark; }
            set
            {
                CheckInputValue(value, 300);
                if (value != _remark)
                {
                    _remark = value;
                    RaisePropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// Stays null until SetCustomerReportFileHandler is called. While it is null, no bin data
        /// or report XML is written, yet creation still ends as Created and Passed.
        /// </summary>
        private ICustomerReportFileHandler _customerReportFileHandler;
        public CreateReportActivity(PRIRONOR.Lars3.Record.IRecordService recordService)
        {
            _customerReportFileHandler = null;
            _configuration = new CreateReportActivityConfiguration();
            _recordService = recordService;
        }


        public CreateReportState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }
        /// <summary>
        /// False only while the report is being created.
        /// </summary>
        public bool CanCancel
        {
            get { return State != CreateReportState.Creating; }
        }


        /// <summary>
        /// The record is written before completion is raised, on success, on failure and in the
        /// no-rights case.
        /// </summary>
        private void Finish()
        {
            CreateRecord();

            base.RaiseCompleted();
        }

        private async Task CreateReportAsync()
        {
            if (null != _customerReportFileHandler)
            {
                await _customerReportFileHandler.CreateDefReportXmlAsync();
                // Keeps the state at Creating for a fixed 2 seconds after the XML is written.
                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// The remark is labelled with the activity Name. The date is written in yyyy-MM-dd form
        /// and reads the getter, so the computed default is used if none was set.
        /// </summary>
        private void CreateBinEntry()
        {
            if (null != _customerReportFileHandler)
            {
                var binSection = new BinSection(this);
                if (_configuration.IsRemarkVisible)
                {
                    binSection.AddKeyValue("Remark", _remark, EValueType.String);
                    binSection.AddKeyValue("RemarkLabel", Name, EValueType.String);
                }
                if (IsNextServiceDateVisible)
                {
                    binSection.AddKeyValue("NextServiceDate", NextServiceDate.ToString("yyyy-MM-dd"), EValueType.Date);
                }
                _customerReportFileHandler.AddDataToFile(binSection);
            }
        }

        /// <summary>
        /// States other than those listed, such as Creating or Finished, make the call do nothing.
        /// A second call during the awaited creation therefore has no effect.
        /// </summary>
        public virtual async Task ProceedAsync()
        {
            switch (State)
            {
                case CreateReportState.WaitForCreating:
                    try
                    {
                        State = CreateReportState.Creating;
                        CreateBinEntry();
                        await CreateReportAsync();
                        State = CreateReportState.Created;
                        Result = ExecutorResult.Passed;
                    }
                    catch (Exception)
                    {
                        State = CreateReportState.CreatingFailed;
                        Result = ExecutorResult.Failed;
                    }
                    break;
                case CreateReportState.Created:
                case CreateReportState.CreatingFailed:
                    State = CreateReportState.Finished;
                    Finish();
                    break;
                // Writes the bin entry and finishes in a single call without changing State; it
                // skips report creation and sets the result to Failed.
                case CreateReportState.UserHasNoRights:
                    CreateBinEntry();
                    Result = ExecutorResult.Failed;
                    Finish();
                    break;
            }
        }

        protected override async Task OnCancelAsync()
        {
            await base.OnCancelAsync();
        }

        /// <summary>
        /// An object of another type is ignored and false is returned, keeping the previous
        /// configuration.
        /// </summary>
        public override bool SetConfiguration(object configuration)
        {
            var config = configuration as CreateReportActivityConfiguration;
            if (config != null)
            {
                _configuration = config;
                if (!_configuration.HasPermission)
                {
                    // Set through the field, so no change notification is raised. A configuration
                    // with permission does not reset a state set earlier.
                    _state = CreateReportState.UserHasNoRights;
                }
                return true;
            }

            return false;
        }

        public override object GetConfiguration()
        {
            return _configuration;
        }

        public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
        {
            _customerReportFileHandler = customerReportFileHandler;
        }

        /// <summary>
        /// One record per finish: a results title, then the service date and the remark when their
        /// flags are on. Here the date uses the current culture's short format, unlike the ISO form
        /// in the bin entry.
        /// </summary>
        protected virtual void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);
            var formattedResult = new FormattedResult();

            formattedResult.AppendTitle(new Title { Key = "Base:Results" });

            if (_configuration.IsServiceDateVisible)
            {
                AppendServiceDate(formattedResult);
            }

            if (_configuration.IsRemarkVisible)
            {
                AppendRemarks(formattedResult);
            }
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(null);
        }

        protected virtual void AppendRemarks(FormattedResult formattedResult)
        {
            formattedResult.AppendParameter(new ChecklistParameter { Key = "Base:RemarksTitle", Value = Remark });
        }

        protected virtual void AppendServiceDate(FormattedResult formattedResult)
        {
            formattedResult.AppendParameter(new ChecklistParameter { Key = "Balance:NextServiceDate", Value = NextServiceDate.ToShortDateString() });
        }

        /// <summary>
        /// Starts at the enum's default value until SetConfiguration or ProceedAsync changes it.
        /// </summary>
        private CreateReportState _state;
        private CreateReportActivityConfiguration _configuration;
        private readonly IRecordService _recordService;
    }
}
