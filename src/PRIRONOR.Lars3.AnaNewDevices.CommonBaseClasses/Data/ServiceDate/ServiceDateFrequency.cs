/*
 * Choices for the next service date, labelled through Display attributes; None and Never are
 * aliases sharing the numbers of SelectFrequency and DoNotLoad.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate
{
  public enum ServiceDateFrequency
  {
    /// <summary>
    /// SelectFrequency is 0, so an unset value means no frequency chosen; later members count up in
    /// declaration order to DoNotLoad at 4.
    /// </summary>
    [Display(ResourceType = typeof(Text), Name = nameof(Text.SelectFrequency))]
    SelectFrequency,
    [Display(ResourceType = typeof(Text), Name = nameof(Text.InOneYear))]
    InOneYear,
    [Display(ResourceType = typeof(Text), Name = nameof(Text.InSixMonths))]
    InSixMonths,
    [Display(ResourceType = typeof(Text), Name = nameof(Text.InThreeMonths))]
    InThreeMonths,
    /// <summary>
    /// Because None and Never reuse these values, Enum.GetName or ToString on value 0 or 4 may
    /// return either name.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DoNotLoadNextServiceDate))]
    DoNotLoad,
    /// <summary>
    /// Same as <see cref="SelectFrequency"/>: no frequency chosen.
    /// </summary>
    [Display(ResourceType = typeof(Text), Name = nameof(Text.SelectFrequency))]
    None = SelectFrequency,
    /// <summary>
    /// Same as <see cref="DoNotLoad"/>: no next service date is loaded.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DoNotLoadNextServiceDate))]
    Never = DoNotLoad
  }
}
