namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The calibration tools of a generator interface calibration: the multimeter.
	/// </summary>
	public class GeneratorInterfaceCalibrationInputRecord : GenericRecord
	{
		private MultiMeterDataRecord MultiMeterDataRecordField;

		public MultiMeterDataRecord MultiMeterDataRecord
		{
			get
			{
				return MultiMeterDataRecordField;
			}
			set
			{
				MultiMeterDataRecordField = value;
			}
		}
	}
}
