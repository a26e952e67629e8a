using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// The expansion factor (number of standard deviations) of a min-weigh method; the balance
    /// writes it as "1s", "2s" or "3s" in front of the weighing tolerance.
    /// </summary>
    public enum ExpansionFactor
    {
        [Display(ResourceType = typeof(Text), Name = "OneSd")]
        k1,
        [Display(ResourceType = typeof(Text), Name = "TwoSd")]
        k2,
        [Display(ResourceType = typeof(Text), Name = "ThreeSd")]
        k3
    }
}
