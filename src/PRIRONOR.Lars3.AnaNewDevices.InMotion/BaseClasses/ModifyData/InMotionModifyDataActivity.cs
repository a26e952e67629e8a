/*
 * Base activity that writes one string value to an InMotion device and then records it. Execute
 * moves State to Loading, sends StringValue through the communication interface on a worker task,
 * and then ends in Finished or Error. On success it writes a record whose title and parameter keys
 * come from names supplied by the subclass. Each State change raises a "State" property
 * notification, which view models use to refresh their commands and instructions. Initialization
 * refuses to start unless the core is connected.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData
{
    public abstract class InMotionModifyDataActivity : BaseActivity
    {
        private readonly ICore _core;
        private readonly IRecordService _recordService;
        private readonly IInMotionCommunication _inMotionCommunication;
        protected PropertyType ActPropertyType;

        public abstract string PropertyName { get; }

        public override string Name => "InMotionModifyDataActivity";

        protected ICore Core => _core;

        public override bool HasUnsavedData => SingleStringProperty.HasUnsavedData;

        public SingleStringBaseProperty SingleStringProperty
        {
            get { return _singleStringProperty; }
            protected set { _singleStringProperty = value; }
        }

        /// <summary>
        /// SetValue and CreateRecord both read this value, so it must be set before Execute is
        /// called.
        /// </summary>
        public string StringValue;

        public ModifyDataState State
        {
            get { return  _state;}
            // Notifies only on a real change, so assigning the current state again raises no
            // event.
            protected set {
                if (value != _state) {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        private SingleStringBaseProperty _singleStringProperty;
        private ModifyDataState _state = ModifyDataState.Initializing;

        /// <summary>
        /// Used as the parameter key in the record; subclasses may override this default.
        /// </summary>
        protected virtual string RecordKeyLabelName { get; } = "Activities:New";

        protected abstract string RecordKeyPropertyName { get; }

        /// <summary>
        /// Each dependency is required; a null argument throws before any field is assigned.
        /// </summary>
        protected InMotionModifyDataActivity(ICore core, IInMotionCommunication inMotionCommunication, IRecordService recordService)
        {
            if (core == null)
                throw new ArgumentNullException("core");
            if (inMotionCommunication == null)
                throw new ArgumentNullException("inMotionCommunication");
            if (recordService == null)
                throw new ArgumentNullException("recordService");

            _core = core;
            _recordService = recordService;
            _inMotionCommunication = inMotionCommunication;
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Throws before base initialization runs, so a disconnected core keeps the activity
            // from initializing at all.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// After a failed run State stays Error, and a second call only raises Completed without
        /// contacting the device again. On success the order is: Result becomes Passed, the record
        /// is written, State becomes Finished, then Completed is raised. If sending or recording
        /// throws, Result becomes Failed, State becomes Error, and Completed is not raised.
        /// </summary>
        public virtual async Task Execute()
        {
            if (State == ModifyDataState.Error)
            {
                RaiseCompleted();
                return;
            }
            try
            {
                State = ModifyDataState.Loading;
                // Task.Run with an async lambda unwraps the inner task, so this await waits for
                // the device write to finish, and any exception from it reaches the catch below.
                await Task.Run(() => SetValue(CancellationTokenSource.Token));
                Result = ExecutorResult.Passed;
                CreateRecord();
                State = ModifyDataState.Finished;
                RaiseCompleted();
            }
            catch (Exception)
            {
                Result = ExecutorResult.Failed;
                State = ModifyDataState.Error;
            }
        }

        /// <summary>
        /// Sends StringValue to the device with SetSerialNumberAsync, passing the token of the
        /// activity's cancellation source.
        /// </summary>
        private async Task SetValue(CancellationToken cancellationToken)
        {
            await _inMotionCommunication.SetSerialNumberAsync(cancellationToken, StringValue);
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// Builds one record named after the runtime type's full name. It holds a title keyed by
        /// RecordKeyPropertyName and a parameter keyed by RecordKeyLabelName, with StringValue as
        /// the parameter value. StartRecord, AppendPart and FinishRecord must run in that order.
        /// </summary>
        protected virtual void CreateRecord()
        {

            Title title = new Title()
            {
                Key = RecordKeyPropertyName
            };

            Parameter parameter = new Parameter()
            {
                Key = RecordKeyLabelName,
                Value = StringValue
            };

            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(title);
            formattedResult.AppendParameter(parameter);
            _recordService.StartRecord(this.GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
        }

    }


}
