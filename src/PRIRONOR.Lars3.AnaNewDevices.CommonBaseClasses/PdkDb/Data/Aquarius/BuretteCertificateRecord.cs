namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One certified partial volume of a reference burette: the nominal and the calibrated volume and its
	/// uncertainty.
	/// </summary>
	public class BuretteCertificateRecord : GenericRecord
	{
		private string PartialVolumeField;

		private string NominalValueField;

		private string MeasuredValueField;

		private string UncertaintyField;

		public string PartialVolume
		{
			get
			{
				return PartialVolumeField;
			}
			set
			{
				PartialVolumeField = value;
			}
		}

		public string NominalValue
		{
			get
			{
				return NominalValueField;
			}
			set
			{
				NominalValueField = value;
			}
		}

		public string MeasuredValue
		{
			get
			{
				return MeasuredValueField;
			}
			set
			{
				MeasuredValueField = value;
			}
		}

		public string Uncertainty
		{
			get
			{
				return UncertaintyField;
			}
			set
			{
				UncertaintyField = value;
			}
		}
	}
}
