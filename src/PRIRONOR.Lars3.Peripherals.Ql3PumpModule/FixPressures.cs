/*
 * Lists the fixed test pressure levels that a measurement cycle can use. Each level has an
 * explicit numeric value and a localized display name taken from PeripheralsText.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Peripherals.Properties;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    /// <summary>
    /// Describes the predefined level of test pressures for each
    /// measurement cycle.
    /// </summary>
    public enum FixPressures
    { 
        /// <summary>
        /// The Display attribute lets UI code fetch the localized label by resource key rather than
        /// showing the member name.
        /// </summary>
        [Display(ResourceType = typeof(PeripheralsText), Name = nameof(PeripheralsText.NullPointThree))]
        NullPointThree = 30,
        [Display(ResourceType = typeof(PeripheralsText), Name = nameof(PeripheralsText.NullPointFour))]
        NullPointFour = 40,
        [Display(ResourceType = typeof(PeripheralsText), Name = nameof(PeripheralsText.NullPointFive))]
        NullPointFive = 50,
        [Display(ResourceType = typeof(PeripheralsText), Name = nameof(PeripheralsText.NullPointSix))]
        NullPointSix = 60,
        /// <summary>
        /// This level is shown with the over-pressure text, not a numeric label.
        /// </summary>
        [Display(ResourceType = typeof(PeripheralsText), Name = nameof(PeripheralsText.OverPressure))]
        NullPointEight = 80,
    }
}
