using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory
{
	/// <summary>
	/// Reads the balance's change history rows (XU0004) into ChangeHistoryItems: the setting
	/// changed (4) and the user's name (5) and id (6).
	/// </summary>
	public class ChangeHistoryProvider : ListHistoryProvider, IChangeHistoryProvider
	{
		public ChangeHistoryProvider(ISicsClient sicsClient)
			: base(sicsClient, "XU0004")
		{
		}

		protected override IHistoryItem CreateItem(IReadOnlyList<string> data, DateTime timestamp)
		{
			return new ChangeHistoryItem
			{
				Name = data[4],
				Timestamp = timestamp,
				UserName = data[5],
				UserId = data[6]
			};
		}
	}
}
