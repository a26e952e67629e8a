using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>
	/// A linearity adjustment of the OEM balances: it runs with the reference weight that the
	/// activity sets before starting it.
	/// </summary>
	public interface ILinearityBaseAdjustment : ILinearityAdjustment
	{
		/// <summary>The reference weight the adjustment asks the balance to place.</summary>
		Weight ReferenceWeight { get; set; }
	}
}
