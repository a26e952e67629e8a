using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  /// <summary>
  /// Units of the values in the PDK records of the titrator modules. Reports show a value with the
  /// display name of its unit.
  /// </summary>
  public enum ECommonUnit
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.None))]
    none = 0,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.UnitMl))]
    ml = 1,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.UnitMm))]
    mm = 2,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.UnitPercent))]
    percent = 3,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.UnitDegC))]
    COMMON_UNIT_DEGC = 4,
    /// <summary>
    /// Same unit as <see cref="percent"/>, under the name the coulometric records use.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.UnitPercent))]
    COMMON_UNIT_PERCENT = 5
  }
}
