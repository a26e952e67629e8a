namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// A reference burette with its certificates.
	/// </summary>
	public class BuretteDataRecord : GenericRecord
	{
		private ReferenceBuretteRecord ReferenceBuretteRecordField;

		private BuretteCertificateRecord[] BuretteCertificateRecordField;

		public ReferenceBuretteRecord ReferenceBuretteRecord
		{
			get
			{
				return ReferenceBuretteRecordField;
			}
			set
			{
				ReferenceBuretteRecordField = value;
			}
		}

		public BuretteCertificateRecord[] BuretteCertificateRecord
		{
			get
			{
				return BuretteCertificateRecordField;
			}
			set
			{
				BuretteCertificateRecordField = value;
			}
		}
	}
}
