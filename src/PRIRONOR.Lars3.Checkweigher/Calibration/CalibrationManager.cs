/*
 * Moves calibration order files through three local folders under the user's application-data
 * directory. Orders holds new orders, Pending holds orders already handed over, and Results holds
 * returned result files. An order goes out either by upload to the device's file store plus
 * registration over the checkweigher connection, or by copying it to a chosen file; either way it
 * then moves from Orders to Pending. A result is accepted only when its OrderId equals the
 * order's, after which the pending file is deleted. Initialize must run first so that the folders
 * exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	public class CalibrationManager : ICalibrationManager, ISharedExtension
	{
		private const string BaseDirectory = "MiraCal";
		private const string OrdersDirectory = "Orders";
		private const string PendingDirectory = "Pending";
		private const string ResultDirectory = "Results";

		private static readonly string BasePath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
			@"Synerex Alnolor\Lars III");

		private readonly ICore _core;
		private readonly IRemoteFileStore _fileStore;

		public CalibrationManager(ICore core, IRemoteFileStore fileStore)
		{
			_core = core;
			_fileStore = fileStore;
		}

		public void Initialize()
		{
			var baseDirectory = Path.Combine(BasePath, BaseDirectory);
			if (!Directory.Exists(baseDirectory))
			{
				Directory.CreateDirectory(baseDirectory);
			}

			if (!Directory.Exists(Path.Combine(baseDirectory, OrdersDirectory)))
			{
				Directory.CreateDirectory(Path.Combine(baseDirectory, OrdersDirectory));
			}

			if (!Directory.Exists(Path.Combine(baseDirectory, PendingDirectory)))
			{
				Directory.CreateDirectory(Path.Combine(baseDirectory, PendingDirectory));
			}

			if (!Directory.Exists(Path.Combine(baseDirectory, ResultDirectory)))
			{
				Directory.CreateDirectory(Path.Combine(baseDirectory, ResultDirectory));
			}
		}

		public IEnumerable<Calibration> GetNewOrders()
		{
			return LoadOrders(Path.Combine(BasePath, BaseDirectory, OrdersDirectory));
		}

		public IEnumerable<Calibration> GetPendingOrders()
		{
			return LoadOrders(Path.Combine(BasePath, BaseDirectory, PendingDirectory));
		}

		/// <summary>
		/// Files that fail to parse, or whose SerialNumber differs from the connected device's, are
		/// skipped silently, so the result can be empty. Orders come newest first by CreatedOn, and
		/// the sort is deferred until the caller enumerates.
		/// </summary>
		private IEnumerable<Calibration> LoadOrders(string path)
		{
			var orders = new List<Calibration>();

			foreach (var file in Directory.EnumerateFiles(path))
			{
				if (file != null)
				{
					try
					{
						var order = new Calibration {Order = CalibrationOrder.CreateFromFile(file)};
						if (order.Order.SerialNumber.Equals(_core.Context.DsmDevice.SerialNumber))
						{
							orders.Add(order);
						}
					}
					catch (Exception)
					{
						// ignored
					}
				}
			}

			return orders.OrderByDescending(o => o.Order.CreatedOn);
		}

		public async Task TransferOrder(Calibration calibration, CancellationToken cancellationToken)
		{
			if (calibration == null)
			{
				throw new InvalidOperationException();
			}

			// Only a CheckweigherConnection can register the order, so any other connection type
			// fails before anything is uploaded.
			if (!(_core.Connection is CheckweigherConnection connection))
			{
				throw new InvalidOperationException();
			}

			var orderFile = Path.Combine(BasePath, BaseDirectory, OrdersDirectory, calibration.Order.FileName);
			using (var client = _fileStore.CreateClient())
			{
				using (var file = File.OpenRead(orderFile))
				{
					await client.ConnectAsync(cancellationToken);
					// The remote path is relative: the file goes into the store's LarsIII folder
					// under its local name, and that same path is registered below.
					await client.UploadAsync(file, Path.Combine("LarsIII", calibration.Order.FileName),
						cancellationToken);
				}
			}

			await connection.RegisterMiracalOrderAsync(Path.Combine("LarsIII", calibration.Order.FileName),
				cancellationToken);

			// The move to Pending happens only after upload and registration have succeeded, so a
			// failure leaves the order in Orders to be sent again.
			await Task.Run(
				() => File.Move(orderFile,
					Path.Combine(BasePath, BaseDirectory, PendingDirectory, calibration.Order.FileName)),
				cancellationToken);
		}

		public async Task TransferResults(Calibration calibration, CancellationToken cancellationToken)
		{
			if (calibration == null)
			{
				throw new InvalidOperationException();
			}

			using (var client = _fileStore.CreateClient())
			{
				await client.ConnectAsync(cancellationToken);
				// Only files whose names carry the result prefix are considered; each one is
				// downloaded into memory in full and parsed to find the one for this order.
				var result = (await client.GetListingAsync("LarsIII", cancellationToken))
					.Where(f => Path.GetFileName(f.FullName).StartsWith("miracalresult"));

				foreach (var resultFile in result)
				{
					using (var stream = new MemoryStream())
					{
						await client.DownloadAsync(stream, resultFile.FullName, cancellationToken);
						stream.Position = 0;
						var calibrationResult = CalibrationResult.Create(stream, resultFile.FullName);
						if (calibration.Order.OrderId.Equals(calibrationResult.OrderId))
						{
							// there is the result for a pending order
							stream.Position = 0;
							calibration.Result = calibrationResult;
							var fileName = Path.GetFileName(resultFile.FullName);
							using (var file = new FileStream(Path.Combine(BasePath, BaseDirectory, ResultDirectory, fileName), System.IO.FileMode.Create))
							{
								// WriteTo copies the whole buffer whatever the Position, and
								// FileMode.Create overwrites an earlier copy with the same name.
								stream.WriteTo(file);
							}

							// The device is told about the download, and the pending file is
							// deleted, only after the local copy has been written; the first
							// matching file ends the search.
							await ConfirmResultDownload(calibration, cancellationToken);

							File.Delete(Path.Combine(BasePath, BaseDirectory, PendingDirectory,
								calibration.Order.FileName));
							return;
						}
					}
				}
			}

			// Reached when no listed file carries this OrderId, so the caller receives a missing
			// result as an exception.
			throw new InvalidOperationException();
		}

		private async Task ConfirmResultDownload(Calibration calibration, CancellationToken cancellationToken)
		{
			var connection = _core.Connection as CheckweigherConnection;

			if (connection == null)
			{
				throw new InvalidOperationException();
			}

			await connection.ConfirmMiracalResultAsync(calibration.Order.OrderId, cancellationToken);
		}

		/// <summary>
		/// Asks the device for a test order and downloads it into Orders under its remote file
		/// name; without a CheckweigherConnection it does nothing.
		/// </summary>
		public async Task CreateFakeOrder()
		{
			if (_core.Connection is CheckweigherConnection connection)
			{
				var path = await connection.CreateTestMiracalOrderAsync(CancellationToken.None);

				var name = Path.Combine(BasePath, BaseDirectory, OrdersDirectory, Path.GetFileName(path));


				using (var client = _fileStore.CreateClient())
				{
					using (var file = File.OpenWrite(name))
					{
						await client.ConnectAsync(CancellationToken.None);
						await client.DownloadAsync(file, path, CancellationToken.None);
					}
				}
			}
		}

		/// <summary>
		/// Removes the order from Orders or Pending, whichever holds it; file errors are swallowed,
		/// so a failed delete goes unnoticed.
		/// </summary>
		public void Delete(Calibration calibration)
		{
			if (calibration == null)
			{
				throw new InvalidOperationException();
			}

			try
			{
				var orderFile = Path.Combine(BasePath, BaseDirectory, OrdersDirectory, calibration.Order.FileName);
				if (File.Exists(orderFile))
				{
					File.Delete(orderFile);
				}

				var pendingFile = Path.Combine(BasePath, BaseDirectory, PendingDirectory, calibration.Order.FileName);
				if (File.Exists(pendingFile))
				{
					File.Delete(pendingFile);
				}
			}
			catch
			{
				// ignored
			}
		}

		public async Task ExportOrder(Calibration calibration, string file, CancellationToken cancellationToken)
		{
			if (calibration == null || file == null)
			{
				throw new InvalidOperationException();
			}

			var orderFile = Path.Combine(BasePath, BaseDirectory, OrdersDirectory, calibration.Order.FileName);
			// File.Copy does not overwrite, so an existing target throws, and in that case the
			// order is not moved to Pending.
			await Task.Run(() => File.Copy(orderFile, file), cancellationToken);
			await Task.Run(
				() => File.Move(orderFile,
					Path.Combine(BasePath, BaseDirectory, PendingDirectory, calibration.Order.FileName)),
				cancellationToken);
		}

		public async Task ImportResults(Calibration calibration, string file, CancellationToken cancellationToken)
		{
			if (calibration == null || file == null)
			{
				throw new InvalidOperationException();
			}

			using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				var result = CalibrationResult.Create(stream, file);
				// A different OrderId falls through to the exception below without copying or
				// deleting anything.
				if (calibration.Order.OrderId.Equals(result.OrderId))
				{
					var fileName = Path.GetFileName(file);
					await Task.Run(
						() => File.Copy(file, Path.Combine(BasePath, BaseDirectory, ResultDirectory, fileName), true),
						cancellationToken);
					// delete the pending order anyway to avoid newer order change
					await Task.Run(
						() => File.Delete(Path.Combine(BasePath, BaseDirectory, PendingDirectory,
							calibration.Order.FileName)), cancellationToken);

					calibration.Result = result;
					return;
				}
			}

			throw new InvalidOperationException();
		}
	}
}
