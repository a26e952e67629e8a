using System;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory
{
	/// <summary>
	/// One change of a balance setting, built by <see cref="ChangeHistoryProvider"/>: the setting
	/// changed (Name), when, and the user who changed it.
	/// </summary>
	public class ChangeHistoryItem : IChangeHistoryItem
	{
		public string Name { get; internal set; }

		public DateTime Timestamp { get; internal set; }

		public string UserName { get; internal set; }

		public string UserId { get; internal set; }
	}
}
