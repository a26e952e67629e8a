namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One dispensed volume of a burette calibration and the weight the balance read for it.
	/// </summary>
	public class LarsBuretteCalibrationTestPoint : GenericRecord
	{
		private decfloat weightField;

		public decfloat weight
		{
			get
			{
				return weightField;
			}
			set
			{
				weightField = value;
			}
		}
	}
}
