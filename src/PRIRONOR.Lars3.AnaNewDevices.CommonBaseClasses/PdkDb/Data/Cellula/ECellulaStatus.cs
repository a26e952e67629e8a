using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Cellula
{
  /// <summary>
  /// Overall status of a cell counter result record. FAILED is 0, so a record without a status reads
  /// as failed.
  /// </summary>
  public enum ECellulaStatus
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Failed))]
    FAILED = 0,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Passed))]
    PASSED = 1
  }
}
