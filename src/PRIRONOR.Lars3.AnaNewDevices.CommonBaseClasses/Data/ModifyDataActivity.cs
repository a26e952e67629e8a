using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Base for steps that read one value of the device, let the user change it, write it back to
    /// the device property at <see cref="PropertyAddress"/> and then record the change. Derived
    /// classes read the value in their initialization and hand it over as
    /// <see cref="SingleStringProperty"/>.
    /// </summary>
    public abstract class ModifyDataActivity : BaseActivity
    {
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;
        private SingleStringBaseProperty _singleStringProperty;
        private ModifyDataState _state = ModifyDataState.Initializing;

        /// <summary>
        /// Gets the display name of the changed property.
        /// </summary>
        public abstract string PropertyName { get; }

        /// <summary>
        /// Gets the address of the device property that holds the value.
        /// </summary>
        protected abstract string PropertyAddress { get; }

        /// <summary>
        /// Gets the key of the record title.
        /// </summary>
        protected abstract string RecordKeyPropertyName { get; }

        /// <summary>
        /// Label key stored with the new value in the record; subclasses may override it.
        /// </summary>
        protected virtual string RecordKeyLabelName { get; } = "Activities:New";

        /// <summary>
        /// Gets or sets a value whether the device stores the value as a number; then the new value is
        /// written as an integer.
        /// </summary>
        protected bool ValueIsInteger { get; set; }

        /// <summary>
        /// Gets the core.
        /// </summary>
        protected ICore Core => _core;

        /// <summary>
        /// Gets the communication with the device.
        /// </summary>
        protected IDeviceCommunication DeviceCommunication => _deviceCommunication;

        /// <inheritdoc />
        public override bool HasUnsavedData => SingleStringProperty != null && SingleStringProperty.HasUnsavedData;

        /// <summary>
        /// Gets the edited property.
        /// </summary>
        public SingleStringBaseProperty SingleStringProperty
        {
            get { return _singleStringProperty; }
            protected set
            {
                _singleStringProperty = value;
                RaisePropertyChanged(nameof(SingleStringProperty));
            }
        }

        /// <summary>
        /// Gets the state of the step.
        /// </summary>
        public ModifyDataState State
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
        /// Initializes a new instance of the <see cref="ModifyDataActivity"/> class.
        /// </summary>
        /// <param name="core">The core.</param>
        /// <param name="deviceCommunication">The communication with the device.</param>
        /// <param name="recordService">The record service.</param>
        /// <exception cref="ArgumentNullException">An argument is null.</exception>
        protected ModifyDataActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));
            if (deviceCommunication == null)
                throw new ArgumentNullException(nameof(deviceCommunication));
            if (recordService == null)
                throw new ArgumentNullException(nameof(recordService));

            _core = core;
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;
        }

        /// <summary>
        /// Writing requires a connected device, otherwise initialization fails before the step can be
        /// used.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Writes the new value to the device, records it and completes the step; after an error it
        /// just completes the step without retrying.
        /// </summary>
        public virtual async Task Execute()
        {
            if (State == ModifyDataState.Error || State == ModifyDataState.Failed)
            {
                RaiseCompleted();
                return;
            }
            try
            {
                // Loading is set first so the view model disables Proceed and Reset while the write
                // runs.
                State = ModifyDataState.Loading;
                await SetValue(CancellationTokenSource.Token);
                Result = ExecutorResult.Passed;
                // The record is created only after the device accepted the value, so a failed write
                // leaves no record.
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
        /// Sets the edited value back to its default and lets the user edit it.
        /// </summary>
        public virtual void Reset()
        {
            SingleStringProperty?.Reset();
            State = ModifyDataState.Editing;
        }

        /// <summary>
        /// Writes one record titled with the property key and holding the new value under the label
        /// key; the record is named after the concrete type.
        /// </summary>
        protected virtual void CreateRecord()
        {
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = RecordKeyPropertyName });
            formattedResult.AppendParameter(new Parameter { Key = RecordKeyLabelName, Value = SingleStringProperty.Property.NewValue });
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
        }

        private async Task SetValue(CancellationToken cancellationToken)
        {
            // The wrapped property holds the value in the form the device stores it.
            string value = SingleStringProperty.Property.NewValue;
            object deviceValue = ValueIsInteger ? (object)int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) : value;
            await DeviceCommunication.SetProperty(cancellationToken, PropertyAddress, deviceValue);
        }
    }
}
