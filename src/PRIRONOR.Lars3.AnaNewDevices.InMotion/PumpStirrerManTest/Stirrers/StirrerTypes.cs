using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers
{
    /// <summary>
    /// Type of the stirrer on a stirrer output, as chosen for the manual stirrer test; written with
    /// the test result.
    /// </summary>
    public enum StirrerTypes
    {
        [Display(Name = "TypeNotDefined", ResourceType = typeof(InMotionText))]
        TypeNotDefined
    }
}
