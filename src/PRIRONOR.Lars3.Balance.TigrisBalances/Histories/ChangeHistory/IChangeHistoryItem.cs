/*
 * A change-history entry that extends both base history contracts with the user's name and id.
 */
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory
{
	public interface IChangeHistoryItem : PRIRONOR.Lars3.Balance.History.IChangeHistoryItem, IHistoryItem
	{
		string UserName { get; }
		string UserId { get; }
	}
}
