namespace PRIRONOR.Lars3.Balance.DropLet
{
	/// <summary>
	/// Enumerates the different states the basket pipette tolerance activity can be in.
	/// </summary>
	public enum PipetteToleranceState
	{
		/// <summary>
		/// Activity is created, pages are ready to be downloaded when the activity is activated.
		/// </summary>
		Initialized = 0,

		/// <summary>
		/// Activity is ready to perform any tests.
		/// </summary>
		Ready = 1,

		/// <summary>
		/// Activity is busy downloading.
		/// </summary>
		Downloading = 2,

		/// <summary>
		/// Activity failed to download one or more pages.
		/// </summary>
		Error = 3,
	}
}
