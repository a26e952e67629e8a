/*
 * Functions selectable for test equipment data, each labelled through Display attributes that
 * point at three different resource classes.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
  public enum TestEquipmentManagmentDataFunction
  {
    /// <summary>
    /// None takes the value 0 implicitly, so a default-initialized field reads as None; the
    /// explicit numbers 1 to 5 follow it.
    /// </summary>
    [Display(ResourceType = typeof(Text), Name = nameof(Text.None))]
    None,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.CreateNew))]
    CreateNew = 1,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Edit))]
    Edit = 2,
    [Display(ResourceType = typeof(PRIRONOR.Lars3.Properties.Text), Name = nameof(PRIRONOR.Lars3.Properties.Text.Export))]
    Export = 3,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Import))]
    Import = 4,
    [Display(ResourceType = typeof(Text), Name = nameof(Text.Delete))]
    Delete = 5
  }
}
