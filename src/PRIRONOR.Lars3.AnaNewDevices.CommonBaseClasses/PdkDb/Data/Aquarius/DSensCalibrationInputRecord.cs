namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The calibration tools of a dSens calibration: the resistor box and the multimeter.
	/// </summary>
	public class DSensCalibrationInputRecord : GenericRecord
	{
		private ResistorBoxDataRecord ResistorBoxDataRecordField;

		private MultiMeterDataRecord MultiMeterDataRecordField;

		public ResistorBoxDataRecord ResistorBoxDataRecord
		{
			get
			{
				return ResistorBoxDataRecordField;
			}
			set
			{
				ResistorBoxDataRecordField = value;
			}
		}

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
