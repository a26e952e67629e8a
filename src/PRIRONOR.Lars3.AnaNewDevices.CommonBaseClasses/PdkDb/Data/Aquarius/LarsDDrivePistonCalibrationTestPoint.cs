namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One piston position a dDrive calibration moved to, as the micrometer measured it.
	/// </summary>
	public class LarsDDrivePistonCalibrationTestPoint : GenericRecord
	{
		private decfloat measured_positionField;

		public decfloat measured_position
		{
			get
			{
				return measured_positionField;
			}
			set
			{
				measured_positionField = value;
			}
		}
	}
}
