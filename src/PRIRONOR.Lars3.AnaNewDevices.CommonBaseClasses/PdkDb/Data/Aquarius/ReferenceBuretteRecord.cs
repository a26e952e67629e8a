/*
 * Describes a reference burette: the serial numbers of the burette and its glass cylinder,
 * certificate number, type, volume and last certification date.
 */
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class ReferenceBuretteRecord : GenericRecord
	{
		private string SerialNumberField;

		private string SerialNumberOfGlassCylinderField;

		private string CertificateNumberField;

		private string BuretteTypeField;

		/// <summary>
		/// Volume is a string, so its value and any unit are not parsed or range-checked here.
		/// </summary>
		private string VolumeField;

		/// <summary>
		/// An unset date reads as DateTime.MinValue, since DateTime cannot be null.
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

		public string SerialNumberOfGlassCylinder
		{
			get
			{
				return SerialNumberOfGlassCylinderField;
			}
			set
			{
				SerialNumberOfGlassCylinderField = value;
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

		public string BuretteType
		{
			get
			{
				return BuretteTypeField;
			}
			set
			{
				BuretteTypeField = value;
			}
		}

		public string Volume
		{
			get
			{
				return VolumeField;
			}
			set
			{
				VolumeField = value;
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
