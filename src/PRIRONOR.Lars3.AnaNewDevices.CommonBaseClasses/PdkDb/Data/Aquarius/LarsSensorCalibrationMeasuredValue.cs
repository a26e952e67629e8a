namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One reading of a dSens calibration: the multimeter value and the value the sensor input measured.
	/// </summary>
	public class LarsSensorCalibrationMeasuredValue : GenericRecord
	{
		private decfloat dmm_valueField;

		private decfloat sensor_i_valueField;

		public decfloat dmm_value
		{
			get
			{
				return dmm_valueField;
			}
			set
			{
				dmm_valueField = value;
			}
		}

		public decfloat sensor_i_value
		{
			get
			{
				return sensor_i_valueField;
			}
			set
			{
				sensor_i_valueField = value;
			}
		}
	}
}
