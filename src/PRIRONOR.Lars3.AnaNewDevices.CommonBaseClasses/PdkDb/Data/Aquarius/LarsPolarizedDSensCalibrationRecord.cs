namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Calibration of a polarized dSens sensor input: the settings sent to the device and, in the result,
	/// the readings at each base voltage.
	/// </summary>
	public class LarsPolarizedDSensCalibrationRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsSensor sensorField;

		private LarsDvm dvmField;

		private string resistor_adapter_box_snrField;

		private System.DateTime begin_date_timeField;

		private string dsens_swField;

		private string titrator_swField;

		private LarsSensorCalibrationParameters[] sequence_calibration_parametersField;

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

		public LarsSensor sensor
		{
			get
			{
				return sensorField;
			}
			set
			{
				sensorField = value;
			}
		}

		public LarsDvm dvm
		{
			get
			{
				return dvmField;
			}
			set
			{
				dvmField = value;
			}
		}

		public string resistor_adapter_box_snr
		{
			get
			{
				return resistor_adapter_box_snrField;
			}
			set
			{
				resistor_adapter_box_snrField = value;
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

		public string dsens_sw
		{
			get
			{
				return dsens_swField;
			}
			set
			{
				dsens_swField = value;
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

		public LarsSensorCalibrationParameters[] sequence_calibration_parameters
		{
			get
			{
				return sequence_calibration_parametersField;
			}
			set
			{
				sequence_calibration_parametersField = value;
			}
		}
	}
}
