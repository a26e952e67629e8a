using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  /// <summary>
  /// Number of data bits of an RS232 connection.
  /// </summary>
  public enum EDataBits
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DataBits7))]
    For7 = 0,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DataBits8))]
    For8 = 1
  }
}
