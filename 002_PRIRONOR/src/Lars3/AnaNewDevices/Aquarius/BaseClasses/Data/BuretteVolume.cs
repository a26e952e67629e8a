using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    /// <summary>
    /// None is the default and shows as the "select volume" prompt.
    /// </summary>
    public enum BuretteVolume
    {
        [Display(ResourceType = typeof(AquariusText), Name = "SelectVolume")]
        None,
        [Display(ResourceType = typeof(AquariusText), Name = "TwoML")]
        TwoML,
        [Display(ResourceType = typeof(AquariusText), Name = "FiveML")]
        FiveML,
        [Display(ResourceType = typeof(AquariusText), Name = "TenML")]
        TenML
    }
}
