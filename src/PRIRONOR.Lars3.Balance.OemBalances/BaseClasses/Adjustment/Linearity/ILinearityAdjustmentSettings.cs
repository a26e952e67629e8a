using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>
	/// The settings of a linearity adjustment: the reference weight and its unit, checked against
	/// the capacity of the specification.
	/// </summary>
	public interface ILinearityAdjustmentSettings
	{
		/// <summary>The specification; setting it resets unit and reference weight to its values.</summary>
		ILinearitySpecification Specification { get; set; }

		/// <summary>The unit of the reference weight (the specification's).</summary>
		Unit MeasurementUnit { get; }

		/// <summary>The reference weight; a value above the capacity or not above zero is rejected.</summary>
		Weight ReferenceWeight { get; set; }

		/// <summary>Sets unit and reference weight back to the specification's values.</summary>
		void ResetToDefaults();

		/// <summary>Whether the reference weight differs from the specification's.</summary>
		bool HasModifications { get; }
	}
}
