/*
 * Container record that holds one micrometer adaptor record through a single settable property,
 * which is null until assigned.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MicrometerAdaptorDataRecord : GenericRecord
	{
		private MicrometerAdaptorRecord MicrometerAdapterRecordField;

		public MicrometerAdaptorRecord MicrometerAdapterRecord
		{
			get
			{
				return MicrometerAdapterRecordField;
			}
			set
			{
				MicrometerAdapterRecordField = value;
			}
		}
	}
}
