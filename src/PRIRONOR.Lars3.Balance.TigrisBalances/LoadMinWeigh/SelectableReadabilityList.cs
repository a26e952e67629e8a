using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
	/// <summary>
	/// The readability steps these balances report with M23 (1, 2, 3, 5, 10, 20, 30, 50, 100 and
	/// 200 digits), offered for a min-weigh method.
	/// </summary>
	public class SelectableReadabilityList : ISelectableReadabilityList, ISharedExtension
	{
		private readonly IList<Readability> _list = new List<Readability>
		{
			Readability.P1, Readability.P2, Readability.P3, Readability.P5, Readability.P10,
			Readability.P20, Readability.P30, Readability.P50, Readability.P100, Readability.P200
		};

		public IList<Readability> List
		{
			get { return _list; }
		}
	}
}
