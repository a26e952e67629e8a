/*
 * Functions offered when managing calibration tools; each Display attribute takes its localized
 * name from the AquariusText resources.
 */
using System.ComponentModel.DataAnnotations;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    public enum CalibrationToolManagmentDataFunction
    {
        [Display(ResourceType = typeof(AquariusText), Name = "None")]
        None,
        /// <summary>
        /// The resource key is CreateNewFile, which differs from the member name CreateNew.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "CreateNewFile")]
        CreateNew,
        [Display(ResourceType = typeof(AquariusText), Name = "Edit")]
        Edit,
        [Display(ResourceType = typeof(AquariusText), Name = "Delete")]
        Delete,
    }
}
