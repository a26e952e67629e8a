using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	/// <summary>
	/// Keeps the calibration orders of the connected checkweigher and moves them to the device and
	/// their results back, online or through exported and imported files.
	/// </summary>
	public interface ICalibrationManager
	{
		/// <summary>
		/// Creates the local order folders.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Gets the orders not yet sent to the device, newest first.
		/// </summary>
		IEnumerable<Calibration> GetNewOrders();

		/// <summary>
		/// Gets the orders sent to the device and waiting for results, newest first.
		/// </summary>
		IEnumerable<Calibration> GetPendingOrders();

		/// <summary>
		/// Deletes the order of the calibration.
		/// </summary>
		void Delete(Calibration calibration);

		/// <summary>
		/// Sends the order to the connected device.
		/// </summary>
		Task TransferOrder(Calibration calibration, CancellationToken cancellationToken);

		/// <summary>
		/// Exports the order to a file.
		/// </summary>
		Task ExportOrder(Calibration calibration, string file, CancellationToken cancellationToken);

		/// <summary>
		/// Fetches the result of the order from the connected device.
		/// </summary>
		Task TransferResults(Calibration calibration, CancellationToken cancellationToken);

		/// <summary>
		/// Imports the result of the order from a file.
		/// </summary>
		Task ImportResults(Calibration calibration, string file, CancellationToken cancellationToken);

		/// <summary>
		/// Lets the device create a test order and stores it as a new order.
		/// </summary>
		Task CreateFakeOrder();
	}
}
