/*
 * Exposes the weighing modes offered for selection as a list.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
	public interface ISelectableWeighingMode
	{
		IList<WeighingMode> List { get; }
	}
}
