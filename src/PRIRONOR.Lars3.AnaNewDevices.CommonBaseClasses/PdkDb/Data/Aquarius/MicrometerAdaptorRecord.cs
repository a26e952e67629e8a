/*
 * Identifies a micrometer adaptor by serial number and supplier, both stored as plain strings
 * without validation.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MicrometerAdaptorRecord : GenericRecord
	{
		private string SerialNumberField;

		private string SupplierField;

		public string SerialNumber
		{
			get
			{
				return SerialNumberField;
			}
			set
			{
				SerialNumberField = value;
			}
		}

		public string Supplier
		{
			get
			{
				return SupplierField;
			}
			set
			{
				SupplierField = value;
			}
		}
	}
}
