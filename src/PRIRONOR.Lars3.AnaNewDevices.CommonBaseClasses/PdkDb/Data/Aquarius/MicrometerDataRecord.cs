/*
 * Groups a micrometer's identity record with its reference record (error span, repeatability and
 * resolution); both are references and are null until set.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MicrometerDataRecord : GenericRecord
	{
		private MicrometerRecord MicrometerRecordField;

		private MicrometerReferenceRecord MicrometerReferenceRecordField;

		public MicrometerRecord MicrometerRecord
		{
			get
			{
				return MicrometerRecordField;
			}
			set
			{
				MicrometerRecordField = value;
			}
		}

		public MicrometerReferenceRecord MicrometerReferenceRecord
		{
			get
			{
				return MicrometerReferenceRecordField;
			}
			set
			{
				MicrometerReferenceRecordField = value;
			}
		}
	}
}
