/*
 * Lists the Aquarius device models. None has no display attribute and comes first, so it is the
 * default value; each other model shows a localized name.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    public enum AquariusModel
    {
        None,
        [Display(ResourceType = typeof(AquariusText), Name = "EvaV1")]
        EvaV1,
        [Display(ResourceType = typeof(AquariusText), Name = "EvaV3")]
        EvaV3,
        [Display(ResourceType = typeof(AquariusText), Name = "EvaC1")]
        EvaC1,
        [Display(ResourceType = typeof(AquariusText), Name = "EvaC3")]
        EvaC3
    }
}
