namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SerialNumber
{
	using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SerialNumber;
	using Properties = PRIRONOR.Lars3.Properties;

	/// <summary>
	/// Model for serial number activity.
	/// </summary>
	public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SerialNumberActivityViewModel"/> class.
		/// </summary>
		/// <param name="activity">The activity.</param>
		public SerialNumberActivityViewModel(SerialNumberActivity activity)
			: base(activity)
		{
		}
		#endregion
	}
}
