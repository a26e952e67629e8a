namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	/// <summary>
	/// How orders and results travel between this program and the checkweigher.
	/// </summary>
	public enum CalibrationActivityMode
	{
		/// <summary>
		/// Through exported order files and imported result files.
		/// </summary>
		Manual,

		/// <summary>
		/// Sent to and fetched from the connected checkweigher.
		/// </summary>
		AutoSendReceive
	}
}
