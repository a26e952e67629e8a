/*
 * Holds a micrometer's reference characteristics (span of error, repeatability and resolution) as
 * strings, which are not parsed or checked here.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class MicrometerReferenceRecord : GenericRecord
	{
		private string SpanOfErrorField;

		private string RepeatabilityField;

		private string ResolutionField;

		public string SpanOfError
		{
			get
			{
				return SpanOfErrorField;
			}
			set
			{
				SpanOfErrorField = value;
			}
		}

		public string Repeatability
		{
			get
			{
				return RepeatabilityField;
			}
			set
			{
				RepeatabilityField = value;
			}
		}

		public string Resolution
		{
			get
			{
				return ResolutionField;
			}
			set
			{
				ResolutionField = value;
			}
		}
	}
}
