using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps
{
    /// <summary>
    /// Type of the pump on an accessory output, as chosen for the manual pump test (an SPR200 pump
    /// is detected by the instrument); written with the test result.
    /// </summary>
    public enum PumpTypes
    {
        [Display(Name = "TypeNotDefined", ResourceType = typeof(InMotionText))]
        TypeNotDefined,
        [Display(Name = "SPR200", ResourceType = typeof(InMotionText))]
        SPR200
    }
}
