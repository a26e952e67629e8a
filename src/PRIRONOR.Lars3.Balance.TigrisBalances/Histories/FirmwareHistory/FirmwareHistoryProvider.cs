using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.FirmwareHistory
{
	/// <summary>
	/// Reads the balance's firmware history rows (XU0005) into FirmwareHistoryItems: the component
	/// the firmware runs on (4), its software id (5) and version (6); the timestamp is when it was
	/// installed.
	/// </summary>
	public class FirmwareHistoryProvider : ListHistoryProvider
	{
		public FirmwareHistoryProvider(ISicsClient sicsClient)
			: base(sicsClient, "XU0005")
		{
		}

		protected override IHistoryItem CreateItem(IReadOnlyList<string> data, DateTime timestamp)
		{
			return new FirmwareHistoryItem
			{
				Name = data[4],
				Timestamp = timestamp,
				SoftwareId = data[5],
				Version = data[6]
			};
		}
	}
}
