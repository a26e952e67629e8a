/*
 * Identifies a multimeter and its certification: serial number, model, supplier, certificate
 * number and last certification date, all plain settable values.
 */
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MultiMeterRecord : GenericRecord
	{
		private string SerialNumberField;

		private string ModelField;

		private string SupplierField;

		/// <summary>
		/// Free text; no format is checked here.
		/// </summary>
		private string CertificateNumberField;

		/// <summary>
		/// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null.
		/// </summary>
		private DateTime LastCertificationDateField;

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

		public string Model
		{
			get
			{
				return ModelField;
			}
			set
			{
				ModelField = value;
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

		public string CertificateNumber
		{
			get
			{
				return CertificateNumberField;
			}
			set
			{
				CertificateNumberField = value;
			}
		}

		public DateTime LastCertificationDate
		{
			get
			{
				return LastCertificationDateField;
			}
			set
			{
				LastCertificationDateField = value;
			}
		}
	}
}
