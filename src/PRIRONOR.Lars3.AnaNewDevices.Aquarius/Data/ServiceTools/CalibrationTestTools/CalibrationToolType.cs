/*
 * Kinds of calibration tool: reference burettes of three sizes, multimeter, micrometer, micrometer
 * adaptor and resistor box, each named through a Display attribute from AquariusText.
 */
using System.ComponentModel.DataAnnotations;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    public enum CalibrationToolType
    {
        [Display(ResourceType = typeof(AquariusText), Name = "ReferenceBurette10ML")]
        ReferenceBurette10ML,
        [Display(ResourceType = typeof(AquariusText), Name = "ReferenceBurette5ML")]
        ReferenceBurette5ML,
        [Display(ResourceType = typeof(AquariusText), Name = "ReferenceBurette2ML")]
        ReferenceBurette2ML,
        /// <summary>
        /// The resource key DigitalMultimeterDmm differs from the member name, so renaming the
        /// member does not change the displayed text.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "DigitalMultimeterDmm")]
        MultiMeter,
        [Display(ResourceType = typeof(AquariusText), Name = "Micrometer")]
        Micrometer,
        /// <summary>
        /// The member is spelled Adaptor while its resource key uses Adapter.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "MicrometerAdapter")]
        MicrometerAdaptor,
        [Display(ResourceType = typeof(AquariusText), Name = "ResistorAdapterBox10kOhm")]
        ResistorBox,
        /// <summary>
        /// None has no Display attribute, so no localized name comes from AquariusText.
        /// </summary>
        None
    }
}
