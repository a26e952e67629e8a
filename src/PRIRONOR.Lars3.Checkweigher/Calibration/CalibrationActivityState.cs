namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	/// <summary>
	/// States of the calibration activity.
	/// </summary>
	public enum CalibrationActivityState
	{
		/// <summary>
		/// There is no order for the device.
		/// </summary>
		NoOrder,

		/// <summary>
		/// A new order can be sent.
		/// </summary>
		OrderReady,

		/// <summary>
		/// The order is being sent.
		/// </summary>
		OrderTransferring,

		/// <summary>
		/// The order is on the device and waits for results.
		/// </summary>
		OrderTransferred,

		/// <summary>
		/// Sending the order failed.
		/// </summary>
		OrderTransferFailed,

		/// <summary>
		/// The results are being fetched.
		/// </summary>
		CheckingForResults,

		/// <summary>
		/// No result matches the order yet.
		/// </summary>
		NoResultsAvailable,

		/// <summary>
		/// The result of the order was transferred.
		/// </summary>
		ResultsTransferred,

		/// <summary>
		/// Fetching the results failed.
		/// </summary>
		ResultTransferFailed,

		/// <summary>
		/// The order is older than its maximum age.
		/// </summary>
		OrderExpired,

		/// <summary>
		/// The activity is finished.
		/// </summary>
		Finished
	}
}
