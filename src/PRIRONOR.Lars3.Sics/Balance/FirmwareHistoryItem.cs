/*
 * Holds one firmware history entry (name, timestamp, software id and version), settable only
 * inside its assembly, and always reports that details exist.
 */
using System;
using PRIRONOR.Lars3.Balance.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class FirmwareHistoryItem : IFirmwareHistoryItem
	{
		#region IFirmwareHistoryItem

		public string Name { get; internal set; }

		public DateTime Timestamp { get; internal set; }

		public bool HasDetails => true;

		public string SoftwareId { get; internal set; }

		public string Version { get; internal set; }

		#endregion
	}
}
