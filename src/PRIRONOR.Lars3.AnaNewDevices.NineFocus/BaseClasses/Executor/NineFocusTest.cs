/*
 * Lists every test, adjustment, maintenance, calibration and function-test step the device flows
 * name, tying each to a fixed integer and to a localized label. The Display attribute on each
 * member points at a key on the NineFocusText resource class, so code that turns a member into
 * text through DisplayAttribute gets the current-culture string rather than the member name. Many
 * members reuse the same few keys, so the label shows which measurement is involved, while the
 * member itself tells which kind of step it belongs to.
 */
using System.ComponentModel.DataAnnotations;

using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor
{
    /// <summary>
    /// Every member has an explicit value, running without gaps from 0 to 60, so casting any int in
    /// that range always yields a named member. Changing an existing number would make an integer
    /// already kept for a member resolve to a different one, so new members belong at the end.
    /// </summary>
    public enum NineFocusTest
    {
        /// <summary>
        /// DisplayAttribute.GetName looks up a public static string property with exactly this Name
        /// on NineFocusText, so each key here must exist there or resolving the label throws
        /// InvalidOperationException.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "DisplayColorTest")]
        DisplayColorTest = 0,
        [Display(ResourceType = typeof(NineFocusText), Name = "DisplayTouchTest")]
        DisplayTouchTest = 1,
        [Display(ResourceType = typeof(NineFocusText), Name = "BeepTest")]
        BeepTest = 2,
        [Display(ResourceType = typeof(NineFocusText), Name = "EthernetTest")]
        EthernetTest = 3,
        [Display(ResourceType = typeof(NineFocusText), Name = "StirrerTest")]
        StirrerTest = 4,
        [Display(ResourceType = typeof(NineFocusText), Name = "HardKeysTest")]
        HardKeysTest = 5,
        [Display(ResourceType = typeof(NineFocusText), Name = "UsbTest")]
        UsbTest = 6,
        [Display(ResourceType = typeof(NineFocusText), Name = "DigitalInputTest")]
        DigitalInputTest = 7,
        [Display(ResourceType = typeof(NineFocusText), Name = "PressureSensorTest")]
        PressureSensorTest = 8,
        [Display(ResourceType = typeof(NineFocusText), Name = "DmmDigitalInputTest")]
        DmmDigitalInputTest = 9,
        /// <summary>
        /// From here the key stops matching the member name: PhMvTest is labelled by "PhMv", and
        /// members 11 to 14 likewise drop the Test suffix from their keys, so renaming a member
        /// does not change its label.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        PhMvTest = 10,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        Ntc30kTest = 11,
        [Display(ResourceType = typeof(NineFocusText), Name = "Pt1000")]
        Pt1000Test = 12,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        ConductivityTest = 13,
        [Display(ResourceType = typeof(NineFocusText), Name = "USP645")]
        USP645Test = 14,
        [Display(ResourceType = typeof(NineFocusText), Name = "InternalNtc30k")]
        InternalNtc30kTest = 15,
        [Display(ResourceType = typeof(NineFocusText), Name = "ExternalNtc30k")]
        ExternalNtc30kTest = 16,
        /// <summary>
        /// SbPhRedoxMvTest reuses the "PhMv" key of PhMvTest, and members 18 to 20 repeat the
        /// Ntc30k and PhMv keys, so two members can show identical text. Mapping a label back to a
        /// member is therefore ambiguous, and code must compare the enum values themselves.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbPhRedoxMvTest = 17,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbPhRedoxNtc30kTest = 18,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbCondMvTest = 19,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbCondNtc30kTest = 20,
        /// <summary>
        /// Values 21 to 29 are adjustment steps that share the measurement keys of the tests above,
        /// so only the member, not its label, separates an adjustment of a measurement from its
        /// test.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        PhMvAdjustment = 21,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        Ntc30kAdjustment = 22,
        /// <summary>
        /// InclNtc30kAdjustment is the only member using the "InclNtc30k" key, which is distinct
        /// from both "Ntc30k" and "ExternalNtc30k".
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "InclNtc30k")]
        InclNtc30kAdjustment = 23,
        [Display(ResourceType = typeof(NineFocusText), Name = "ExternalNtc30k")]
        ExternalNtc30kAdjustment = 24,
        [Display(ResourceType = typeof(NineFocusText), Name = "Pt1000")]
        Pt1000Adjustment = 25,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        PhNtc30kAdjustment = 26,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbDesPhRedoxMvAdjustment = 27,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesPhRedoxNtc30kAdjustment = 28,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesCondNtc30kAdjustment = 29,
        /// <summary>
        /// Values 30 to 39 are maintenance steps. InternalNtc30kMaintenance is labelled with the
        /// plain "Ntc30k" key, not the "InternalNtc30k" key that InternalNtc30kTest uses at 15.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        InternalNtc30kMaintenance = 30,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        ConductivityMaintenance = 31,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        ExternalNtc30kMaintenance = 32,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        AmmPhRedoxIonMvMaintenance = 33,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        AmmPhRedoxIonPhNtc30kMaintenance = 34,
        [Display(ResourceType = typeof(NineFocusText), Name = "Pt1000")]
        AmmPhRedoxIonPhPt1000Maintenance = 35,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbDesPhRedoxMvMaintenance = 36,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesPhRedoxNtc30kMaintenance = 37,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        SbDesConductivityMaintenance = 38,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesNtc30kMaintenance = 39,
        /// <summary>
        /// DoCapVerificationTest sits alone at 40, between the maintenance and calibration ranges,
        /// and is the only member whose key names a title rather than a measurement.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "DoCapVerificationTitle")]
        DoCapVerificationTest = 40,
        /// <summary>
        /// Values 41 to 50 are calibration steps, again labelled only by measurement key, so
        /// conductivity calibrations at 41 and 47 show the same text.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        AmmCondConductivityCalibration = 41,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        AmmCondExternalNtc30kCalibration = 42,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        AmmCondInternalNtc30kCalibration = 43,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        AmmPhRedoxIonPhMvCalibration = 44,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        AmmPhRedoxIonNtc30kCalibration = 45,
        [Display(ResourceType = typeof(NineFocusText), Name = "Pt1000")]
        AmmPhRedoxIonPt1000Calibration = 46,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        SbDesCondConductivityCalibration = 47,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesCondNtc30kCalibration = 48,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbDesPhRedoxPhMvCalibration = 49,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesPhRedoxNtc30kCalibration = 50,
        /// <summary>
        /// Values 51 to 60 are function tests using the same PhMv, Ntc30k, Pt1000 and Conductivity
        /// keys as the maintenance range. Member 60 is the highest value, so a range check on this
        /// enum accepts 0 through 60.
        /// </summary>
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        AmmPhRedoxIonMvFunctionTest = 51,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        AmmPhRedoxIonPhNtc30kFunctionTest = 52,
        [Display(ResourceType = typeof(NineFocusText), Name = "Pt1000")]
        AmmPhRedoxIonPhPt1000FunctionTest = 53,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        ConductivityFunctionTest = 54,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        InternalNtc30kFunctionTest = 55,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        ExternalNtc30kFunctionTest = 56,
        [Display(ResourceType = typeof(NineFocusText), Name = "PhMv")]
        SbDesPhRedoxMvFunctionTest = 57,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesPhRedoxNtc30kFunctionTest = 58,
        [Display(ResourceType = typeof(NineFocusText), Name = "Conductivity")]
        SbDesConductivityFunctionTest = 59,
        [Display(ResourceType = typeof(NineFocusText), Name = "Ntc30k")]
        SbDesCondNtc30kFunctionTest = 60,
    }
}
