namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Piston calibration of a dDrive: the settings sent to the device and, in the result, the measured
	/// positions.
	/// </summary>
	public class LarsDDrivePistonCalibrationRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private LarsMicrometer micrometerField;

		private string micrometer_adapter_snrField;

		private System.DateTime begin_date_timeField;

		private string ddrive_swField;

		private string titrator_swField;

		private LarsDDrivePistonCalibrationParameters[] sequence_main_resultField;

		public string method_id
		{
			get
			{
				return method_idField;
			}
			set
			{
				method_idField = value;
			}
		}

		public EAquariusStatus overall_status
		{
			get
			{
				return overall_statusField;
			}
			set
			{
				overall_statusField = value;
			}
		}

		public System.DateTime finished_date_time
		{
			get
			{
				return finished_date_timeField;
			}
			set
			{
				finished_date_timeField = value;
			}
		}

		public LarsDDrive ddrive
		{
			get
			{
				return ddriveField;
			}
			set
			{
				ddriveField = value;
			}
		}

		public LarsMicrometer micrometer
		{
			get
			{
				return micrometerField;
			}
			set
			{
				micrometerField = value;
			}
		}

		public string micrometer_adapter_snr
		{
			get
			{
				return micrometer_adapter_snrField;
			}
			set
			{
				micrometer_adapter_snrField = value;
			}
		}

		public System.DateTime begin_date_time
		{
			get
			{
				return begin_date_timeField;
			}
			set
			{
				begin_date_timeField = value;
			}
		}

		public string ddrive_sw
		{
			get
			{
				return ddrive_swField;
			}
			set
			{
				ddrive_swField = value;
			}
		}

		public string titrator_sw
		{
			get
			{
				return titrator_swField;
			}
			set
			{
				titrator_swField = value;
			}
		}

		public LarsDDrivePistonCalibrationParameters[] sequence_main_result
		{
			get
			{
				return sequence_main_resultField;
			}
			set
			{
				sequence_main_resultField = value;
			}
		}
	}
}
