using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    /// <summary>
    /// The expansion factor (number of standard deviations) of the minimum-weighing method.
    /// </summary>
    public enum ExpansionFactor
    {
        [Display(ResourceType = typeof(Text), Name = "OneSd")]
        k1s,
        [Display(ResourceType = typeof(Text), Name = "TwoSd")]
        k2s,
        [Display(ResourceType = typeof(Text), Name = "ThreeSd")]
        k3s
    }
}
