/*
 * Serial baud rate choices stored as indexes 0 to 8 rather than as rates; the rate itself appears
 * only in each member name and its localized label.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  public enum EBaudRate
  {
    /// <summary>
    /// Example: eBaudRate_9600 has value 3, so casting it to int gives 3, not 9600; converting to
    /// an actual rate needs a separate mapping.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate1200))]
    eBaudRate_1200 = 0,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate2400))]
    eBaudRate_2400 = 1,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate4800))]
    eBaudRate_4800 = 2,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate9600))]
    eBaudRate_9600 = 3,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate19200))]
    eBaudRate_19200 = 4,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate38400))]
    eBaudRate_38400 = 5,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate57600))]
    eBaudRate_57600 = 6,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate115200))]
    eBaudRate_115200 = 7,

    /// <summary>
    /// Values are explicit, so a new rate needs its own chosen number rather than relying on
    /// declaration order.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BaudRate125000))]
    eBaudRate_125000 = 8
  }
}
