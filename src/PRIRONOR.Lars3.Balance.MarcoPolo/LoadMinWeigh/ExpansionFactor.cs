using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Balance.MarcoPolo.Properties;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    /// <summary>
    /// The expansion factor (number of standard deviations) of the minimum-weighing method. Its
    /// text ("1sd" ...) is what the balance stores in the method's test parameters.
    /// </summary>
    public enum ExpansionFactor
    {
        [Display(ResourceType = typeof(MarcoPoloText), Name = "OneSd")]
        k1s,
        [Display(ResourceType = typeof(MarcoPoloText), Name = "TwoSd")]
        k2s,
        [Display(ResourceType = typeof(MarcoPoloText), Name = "ThreeSd")]
        k3s
    }
}
