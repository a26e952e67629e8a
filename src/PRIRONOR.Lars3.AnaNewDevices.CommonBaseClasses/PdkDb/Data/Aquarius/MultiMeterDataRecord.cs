/*
 * Pairs a multimeter's identity record with its DC voltage accuracy record; each is an independent
 * reference that is null until assigned.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MultiMeterDataRecord : GenericRecord
	{
		private MultiMeterRecord MultiMeterRecordField;

		private DcVoltageAccuracyRecord DcVoltageAccuracyRecordField;

		public MultiMeterRecord MultiMeterRecord
		{
			get
			{
				return MultiMeterRecordField;
			}
			set
			{
				MultiMeterRecordField = value;
			}
		}

		public DcVoltageAccuracyRecord DcVoltageAccuracyRecord
		{
			get
			{
				return DcVoltageAccuracyRecordField;
			}
			set
			{
				DcVoltageAccuracyRecordField = value;
			}
		}
	}
}
