namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings and readings of the dSens calibration at one base voltage.
	/// </summary>
	public class LarsSensorCalibrationParameters : GenericRecord
	{
		private ESensorPolarizationMode polarization_modeField;

		private int polarization_valueField;

		private int number_of_replicatesField;

		private int delayField;

		private LarsSensorCalibrationMeasuredValue[] measured_valuesField;

		public ESensorPolarizationMode polarization_mode
		{
			get
			{
				return polarization_modeField;
			}
			set
			{
				polarization_modeField = value;
			}
		}

		public int polarization_value
		{
			get
			{
				return polarization_valueField;
			}
			set
			{
				polarization_valueField = value;
			}
		}

		public int number_of_replicates
		{
			get
			{
				return number_of_replicatesField;
			}
			set
			{
				number_of_replicatesField = value;
			}
		}

		public int delay
		{
			get
			{
				return delayField;
			}
			set
			{
				delayField = value;
			}
		}

		public LarsSensorCalibrationMeasuredValue[] measured_values
		{
			get
			{
				return measured_valuesField;
			}
			set
			{
				measured_valuesField = value;
			}
		}
	}
}
