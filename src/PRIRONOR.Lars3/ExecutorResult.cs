/*
 * Lists the outcomes of a test step; each display name is read from the Text resources by the key
 * of the same name. The numbers are set explicitly, and NotAvailable is 0, which is the default
 * value.
 */
using System.ComponentModel.DataAnnotations;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3
{
  public enum ExecutorResult
  {
    [Display(Name = "NotAvailable", ResourceType = typeof(Text))]
    NotAvailable = 0,
    [Display(Name = "Passed", ResourceType = typeof(Text))]
    Passed = 1,
    [Display(Name = "Failed", ResourceType = typeof(Text))]
    Failed = 2,
    [Display(Name = "Timeout", ResourceType = typeof(Text))]
    Timeout = 3,
    [Display(Name = "Canceled", ResourceType = typeof(Text))]
    Canceled = 4,
    [Display(Name = "Attention", ResourceType = typeof(Text))]
    Attention = 5,
    [Display(Name = "NoInfo", ResourceType = typeof(Text))]
    NoInfo = 6
  }
}
