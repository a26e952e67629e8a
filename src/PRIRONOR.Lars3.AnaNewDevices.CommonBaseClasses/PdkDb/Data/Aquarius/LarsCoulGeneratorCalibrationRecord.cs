namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Generator interface calibration: the settings sent to the device and, in the result, the measured
	/// currents of each step.
	/// </summary>
	public class LarsCoulGeneratorCalibrationRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsCoulBoard coul_boardField;

		private LarsTitrator titratorField;

		private LarsDvm dvmField;

		private LarsCoulGeneratorTemperatureLimitsRecord temperature_limitField;

		private System.DateTime begin_date_timeField;

		private LarsCoulGeneratorCalibrationParameters[] sequence_main_resultField;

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

		public LarsCoulBoard coul_board
		{
			get
			{
				return coul_boardField;
			}
			set
			{
				coul_boardField = value;
			}
		}

		public LarsTitrator titrator
		{
			get
			{
				return titratorField;
			}
			set
			{
				titratorField = value;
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

		public LarsCoulGeneratorTemperatureLimitsRecord temperature_limit
		{
			get
			{
				return temperature_limitField;
			}
			set
			{
				temperature_limitField = value;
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

		public LarsCoulGeneratorCalibrationParameters[] sequence_main_result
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
