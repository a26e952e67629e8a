/*
 * Describes a resistor box and its certification: serial number, supplier, certificate number,
 * last certification date, certified value, temperature coefficient and resistor uncertainty.
 */
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class ResistorBoxRecord : GenericRecord
	{
		/// <summary>
		/// The serial number is free text with no format check.
		/// </summary>
		private string SerialNumberField;

		private string SupplierField;

		private string CertificateNumberField;

		/// <summary>
		/// DateTime cannot be null, so an unset date reads as DateTime.MinValue.
		/// </summary>
		private DateTime LastCertificationDateField;

		/// <summary>
		/// The certified value, temperature coefficient and uncertainty are kept as strings;
		/// nothing here parses them or checks their units or ranges.
		/// </summary>
		private string CertifiedValueField;

		private string TemperatureCoefficientField;

		private string UncertaintyResistorField;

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

		public string CertifiedValue
		{
			get
			{
				return CertifiedValueField;
			}
			set
			{
				CertifiedValueField = value;
			}
		}

		public string TemperatureCoefficient
		{
			get
			{
				return TemperatureCoefficientField;
			}
			set
			{
				TemperatureCoefficientField = value;
			}
		}

		public string UncertaintyResistor
		{
			get
			{
				return UncertaintyResistorField;
			}
			set
			{
				UncertaintyResistorField = value;
			}
		}
	}
}
