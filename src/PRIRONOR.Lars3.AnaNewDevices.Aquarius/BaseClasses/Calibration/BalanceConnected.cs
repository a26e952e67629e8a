/*
 * Answers to whether a balance is connected. None has no display attribute; Select, Yes and No
 * show localized AquariusText entries.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public enum BalanceConnected
    {
        None,
        [Display(ResourceType = typeof(AquariusText), Name = "Select")]
        Select,
        [Display(ResourceType = typeof(AquariusText), Name = "Yes")]
        Yes,
        [Display(ResourceType = typeof(AquariusText), Name = "No")]
        No
    }
}
