namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One generator current measured by the multimeter during the generator interface calibration.
	/// </summary>
	public class LarsCoulGeneratorCalibrationMeasuredValue : GenericRecord
	{
		private decfloat measured_generator_currentField;

		private ECommonUnit measured_generator_current_unitField;

		public decfloat measured_generator_current
		{
			get
			{
				return measured_generator_currentField;
			}
			set
			{
				measured_generator_currentField = value;
			}
		}

		public ECommonUnit measured_generator_current_unit
		{
			get
			{
				return measured_generator_current_unitField;
			}
			set
			{
				measured_generator_current_unitField = value;
			}
		}
	}
}
