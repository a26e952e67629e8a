namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SetToShippingMode
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Threading.Tasks;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
	using PRIRONOR.Lars3.Activity;
	using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
	using PRIRONOR.Lars3.Balance.Properties;
	using PRIRONOR.Lars3.Balance.Record;
	using PRIRONOR.Lars3.Logging;
	using PRIRONOR.Lars3.Record;
	using Properties = PRIRONOR.Lars3.Properties;

	/// <summary>
	/// Defines the <see cref="SetToShippingModeActivity"/> class.
	/// </summary>
	public class SetToShippingModeActivity : BaseActivity
	{
		#region Fields

		private ICore _core;
		private IDeviceCommunication _deviceCommunication;
		private PRIRONOR.Lars3.Record.IRecordService _recordService;
		
		private SetToShippingModeState _state = SetToShippingModeState.Start;
		#endregion Fields

		#region Enums
		/// <summary>
		/// Activate or deactivate transport mode
		/// </summary>
		public enum ActivateDeactivateModes
		{
			/// <summary>
			/// Deactivate the transport mode
			/// </summary>
			[Display(ResourceType = typeof(Balance.Properties.Text), Name = "Off")]
			Deactivate,

			/// <summary>
			/// Activate the transport mode
			/// </summary>
			[Display(ResourceType = typeof(Balance.Properties.Text), Name = "On")]
			Activate
		}
		#endregion Enums


		#region Properties

		/// <summary>
		/// Defines the step of the set to shipping mode sequence.
		/// </summary>
		public SetToShippingModeState State
		{
			get => _state;
			set
			{
				_state = value;
				this.RaisePropertyChanged(nameof(this.State));
			}
		}

		/// <summary>
		/// Done because of ListPicker
		/// </summary>
		public ActivateDeactivateModes ShippingMode { get; set; } = ActivateDeactivateModes.Deactivate;
		#endregion


		#region IActivity members

		/// <summary>
		/// Gets the name of the activity.
		/// </summary>
		/// <value>The name.</value>
		public override string Name { get; } = CellulaText.SetToShippingModeTitle;
		#endregion IActivity members

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SetToShippingModeActivity"/> class.
		/// </summary>
		/// <param name="core">The core</param>
		/// <param name="deviceCommunication">The device communication</param>
		/// <param name="recordService">The record service for reporting</param>
		public SetToShippingModeActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
		{
			// Validate arguments
			if (core == null) { throw new ArgumentNullException(nameof(core)); }
			if (deviceCommunication == null) { throw new ArgumentNullException(nameof(deviceCommunication)); }
			if (recordService == null) { throw new ArgumentNullException(nameof(recordService)); }

			_core = core;
			_deviceCommunication = deviceCommunication;
			_recordService = recordService;
		}
		#endregion Constructors


		#region Overrides of CoExecutorBase

		/// <summary>
		/// Called when [cancel asynchronous].
		/// </summary>
		/// <returns>An awaitable task</returns>
		protected override async Task OnCancelAsync()
		{
			// Marks the result as failed before the base cancel logic runs, so a cancelled step is
			// never reported as passed.
			this.Result = ExecutorResult.Failed;
			await base.OnCancelAsync();
		}
		#endregion


		#region Methods

		/// <summary>
		/// Proceeds this instance.
		/// </summary>
		/// <returns></returns>
		public async Task Proceed()
		{
			// Each call moves one step: Start chooses the branch, AwaitingActivation writes to the
			// device, and the last states finish.
			switch (this.State)
			{
				case SetToShippingModeState.Start:
					// Activate breaks out at once so the Deactivate check below is not reached.
					if (this.ShippingMode == ActivateDeactivateModes.Activate)
					{
						this.State = SetToShippingModeState.AwaitingActivation;
						break;
					}

					if (this.ShippingMode == ActivateDeactivateModes.Deactivate)
					{
						this.State = SetToShippingModeState.AwaitingExitByUser;
					}

				    break;
				case SetToShippingModeState.AwaitingActivation:
                    try
					{
						// Set the property
					    this.State = SetToShippingModeState.ActivationStarted;
					    await this._deviceCommunication.SetProperty(
                            this.CancellationTokenSource.Token,
					        CellulaConstants.SetToShippingModePropertyAddress,
					        true);
					}
					catch (Exception ex)
					{
                        Logger logger = new Logger();
						logger.Error(CellulaText.SetToShippingModeFail + @": " + ex);
					    // On failure the device is not unloaded; the next Proceed finishes and
					    // writes the report.
					    this.State = SetToShippingModeState.ActivationFailed;
					    break;
					}

                    // The step is finished and recorded while the device is still loaded. Not
                    // cancellable, so the unload runs even if the activity's token was cancelled
                    // after the write.
                    await this.Finish();
                    await this._core.UnloadDeviceAsync(System.Threading.CancellationToken.None);
                    break;

				case SetToShippingModeState.ActivationFailed:
				case SetToShippingModeState.AwaitingExitByUser:
				    await this.Finish();
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	
		/// <summary>
		/// The record is always finished even if building a part throws, so a started record is not
		/// left open.
		/// </summary>
		private void CreateRecord()
        {
            try
            {
	            _recordService.StartRecord(this.GetType().FullName);

	            _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

	            FormattedResult aveRecord = new FormattedResult();
	            aveRecord.AppendTitle(new Title { Key = "Base:Results" });

	            // The report records the chosen mode as On or Off, not whether the device write
	            // worked.
	            var modeReport = this.ShippingMode == ActivateDeactivateModes.Activate
		            ? Text.On
		            : Text.Off;

				aveRecord.AppendParameter(new Parameter2 { Key = "Cellula:SetToShippingModeTitle", Value = modeReport });

				this._recordService.AppendPart(aveRecord);
			}
			catch { }

			this._recordService.FinishRecord();
        }

	    /// <summary>
	    /// Writes the report before raising Completed, so the record exists when listeners react to
	    /// completion.
	    /// </summary>
	    private Task Finish()
        {
            this.CreateRecord();
            this.RaiseCompleted();
            return Task.CompletedTask;
        }
        #endregion
	}
}
