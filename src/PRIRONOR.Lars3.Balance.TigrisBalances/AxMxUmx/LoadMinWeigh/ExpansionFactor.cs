/*
 * Expansion factor choices, each displayed through a localized name.
 */
using System.ComponentModel.DataAnnotations;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
	using PRIRONOR.Lars3.Balance.Properties;
	public enum ExpansionFactor
	{
		/// <summary>
		/// The Name key is looked up in the Text resources, so the entry must exist there for the
		/// label to show.
		/// </summary>
		[Display(ResourceType = typeof(Text), Name = "OneSd")]
		OneS,
		[Display(ResourceType = typeof(Text), Name = "TwoSd")]
		TwoS,
		[Display(ResourceType = typeof(Text), Name = "ThreeSd")]
		ThreeS
	}
}
