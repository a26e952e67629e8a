/*
 * Two balance interface types, USB at 0 and RS232 at 1, whose Display names are given as literal
 * keys rather than nameof.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  public enum EBalanceType
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "USB")]
    eBalanceType_Usb = 0,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "RS232")]
    eBalanceType_RS232 = 1

  }
}
