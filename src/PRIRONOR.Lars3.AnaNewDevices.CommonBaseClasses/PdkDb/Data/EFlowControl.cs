using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  /// <summary>
  /// Flow control of an RS232 connection (e.g. of a balance connected to the titrator).
  /// </summary>
  public enum EFlowControl
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.None))]
    None = 0,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FlowControlXonXoff))]
    XonXoff = 1,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FlowControlRtsCts))]
    RtsCts = 2
  }
}
