/*
 * Declares enumerations for service tests, serial-port settings, units and result statuses. Most
 * members carry a Display attribute whose Name is a resource key on CommonBaseClassesText, so the
 * shown text is localized and can differ from the member name. Members without explicit values are
 * numbered from 0 in declaration order, so inserting or reordering them shifts the numbers of
 * those after.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
    /// <summary>
    /// Values are 0, 1 and 2 for 10, 50 and 100 percent; the number is an index, not the percentage
    /// itself.
    /// </summary>
    public enum EServiceStirSpeed
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "TenPercent")]
        eServiceStirSpeed_10,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "FiftyPercent")]
        eServiceStirSpeed_50,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "HundredPercent")]
        eServiceStirSpeed_100,
    }

    /// <summary>
    /// eUsba_None comes first and so is 0, the value an unset field of this type holds.
    /// </summary>
    public enum EUsbaResult
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
        eUsba_None,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Passed")]
        eUsba_Passed,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "DriveNotRecognized")]
        eUsba_Failed_NotRecog,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "ReadWriteNotPossible")]
        eUsba_Failed_RWNotPos,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Failed")]
        eUsba_Failed,
    }

    /// <summary>
    /// eLid_None is 0 and the default; eLid_Canceled is shown under the resource key spelled
    /// Cancelled, so member name and key differ.
    /// </summary>
    public enum ELidResult
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
        eLid_None,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Passed")]
        eLid_Passed,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "CloseLidNotDetected")]
        eLid_Failed_CloseNotDet,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "OpenLidNotDetected")]
        eLid_Failed_OpenNotDet,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Cancelled")]
        eLid_Canceled,
    }

    /// <summary>
    /// Only two states: Close is 0 and Open is 1.
    /// </summary>
    public enum ELidStatus
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Close")]
        eLidStatus_Close,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Open")]
        eLidStatus_Open,
    }

    /// <summary>
    /// eQr_None is 0 and the default; the three failure kinds are 2 to 4, and eQr_NA, shown with
    /// key Na, is 5.
    /// </summary>
    public enum EQrResult
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
        eQr_None,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Passed")]
        eQr_Passed,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "QrNotDetected")]
        eQr_Failed_QrNotDet,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "QrNotMatch")]
        eQr_Failed_QrNotMatch,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "QrNotRecognized")]
        eQr_Failed_QrNotRecog,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Na")]
        eQr_NA,
    }

    /// <summary>
    /// Explicit values pin percent to 0 and mbar to 1, so they stay fixed even if members are
    /// reordered.
    /// </summary>
    public enum EServiceFTUnit
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitPercent")]
        eServiceFTUnit_Percent = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitMbar")]
        eServiceFTUnit_mbar = 1,
    }

    /// <summary>
    /// Neither member has a Display attribute, so no localized name exists for these values.
    /// </summary>
    public enum ESensorPolarizationMode
    {
        eSensorPolarizationMode_Ipol,
        eSensorPolarizationMode_Upol,
    }

    /// <summary>
    /// Order is not by current: 0 mA to 400 mA take 0 to 4, then 1 mA is 5, 5 mA is 6, 10 mA is 7
    /// and 50 mA is 8, so comparing numeric values does not compare currents.
    /// </summary>
    public enum ELarsCoulGeneratorCurrent
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current0mA")]
        eLarsCoulGeneratorCurrent_0mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current100mA")]
        eLarsCoulGeneratorCurrent_100mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current200mA")]
        eLarsCoulGeneratorCurrent_200mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current300mA")]
        eLarsCoulGeneratorCurrent_300mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current400mA")]
        eLarsCoulGeneratorCurrent_400mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current1mA")]
        eLarsCoulGeneratorCurrent_1mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current5mA")]
        eLarsCoulGeneratorCurrent_5mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current10mA")]
        eLarsCoulGeneratorCurrent_10mA,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Current50mA")]
        eLarsCoulGeneratorCurrent_50mA,
    }

    /// <summary>
    /// Undefined is 0, the default, and has no Display attribute; the three real methods are pinned
    /// to 1, 2 and 3.
    /// </summary>
    public enum EPhotometricAccuracyMethod
    {
        ePhotometricAccuracyMethod_Undefined = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Method1A")]
        ePhotometricAccuracyMethod_1A = 1,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Method2A")]
        ePhotometricAccuracyMethod_2A = 2,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "MethodAlt")]
        ePhotometricAccuracyMethod_Alt = 3,
    }


    /// <summary>
    /// Explicit values 0, 1 and 2 match the suffixes 0A, 1A and 2A.
    /// </summary>
    public enum EPhotometricNoiseRMSLimit
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "PhotometricNoiseRmsLimit0A")]
        ePhotometricNoiseRMSLimit_0A = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "PhotometricNoiseRmsLimit1A")]
        ePhotometricNoiseRMSLimit_1A = 1,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "PhotometricNoiseRmsLimit2A")]
        ePhotometricNoiseRMSLimit_2A = 2,
    }

    /// <summary>
    /// Values 0 to 2 are pinned for none, even and odd parity.
    /// </summary>
    public enum EParity
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
        eParity_None = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Even")]
        eParity_Even = 1,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Odd")]
        eParity_Odd = 2,
    }

    /// <summary>
    /// The value is not the stop-bit count: one stop bit is 0 and two stop bits is 1.
    /// </summary>
    public enum EStopBits
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "StopBits1")]
        eStopBits1 = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "StopBits2")]
        eStopBits2 = 1,
    }

    /// <summary>
    /// Units used by the Osmanthus result records; transmittance uses the UnitPercent key, the same
    /// as EServiceFTUnit percent, so both show the same text, and eCommonUnit_Max is 5 yet still
    /// has a Display name.
    /// </summary>
    public enum EOsmanthusCommonUnit
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
        eCommonUnit_None = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitAbsorbance")]
        eCommonUnit_absorbance = 1,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitPercent")]
        eCommonUnit_transmittance = 2,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitNm")]
        eCommonUnit_nm = 3,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitSeconds")]
        eCommonUnit_Second = 4,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Max")]
        eCommonUnit_Max = 5,
    }

    /// <summary>
    /// Failed is pinned to 0, so an unset field of this type reads as Failed rather than not
    /// applicable; Passed through NotApplicable follow as 1 to 4.
    /// </summary>
    public enum ENineFocusStatus
    {
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Failed")]
        eStatus_Failed = 0,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Passed")]
        eStatus_Passed,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Skipped")]
        eStatus_Skipped,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "NoImportFile")]
        eStatus_NoImportFile,
        [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Na")]
        eStatus_NotApplicable
    }
}
