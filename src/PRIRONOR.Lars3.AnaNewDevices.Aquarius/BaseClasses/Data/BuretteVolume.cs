using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    /// <summary>
    /// None is the default and shows as the "select volume" prompt. The number of a volume is its
    /// volume in mL, as the titrator stores it.
    /// </summary>
    public enum BuretteVolume
    {
        [Display(ResourceType = typeof(AquariusText), Name = "SelectVolume")]
        None,
        [Display(ResourceType = typeof(AquariusText), Name = "TwoML")]
        TwoML = 2,
        [Display(ResourceType = typeof(AquariusText), Name = "FiveML")]
        FiveML = 5,
        [Display(ResourceType = typeof(AquariusText), Name = "TenML")]
        TenML = 10
    }
}
