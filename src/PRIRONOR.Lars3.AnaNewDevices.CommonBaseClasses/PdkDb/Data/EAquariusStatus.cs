using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  [Serializable]
  [GeneratedCode("xsd", "4.8.3928.0")]
  [XmlType(Namespace = "CommonBaseClasses")]
  public enum EAquariusStatus
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Failed))]
    eStatus_Failed = 0,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Passed))]
    eStatus_Passed = 1,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Skipped))]
    eStatus_Skipped = 2,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.NoImportFile))]
    eStatus_NoImportFile = 3,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Na))]
    eStatus_NotApplicable = 4,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedDeviceNotRecognized))]
    eStatus_FailedDeviceNotRecognized = 5,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedUnexpectedConnection))]
    eStatus_FailedUnexpectedConnection = 6,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedWrongDeviceDetected))]
    eStatus_FailedWrongDeviceDetected = 7,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedWriteNotPossible))]
    eStatus_FailedWriteNotPossible = 8,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedReadNotPossible))]
    eStatus_FailedReadNotPossible = 9,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedDataMismatch))]
    eStatus_FailedDataMismatch = 10,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedChecksumError))]
    eStatus_FailedChecksumError = 11,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedDataCorrupt))]
    eStatus_FailedDataCorrupt = 12,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedDeviceFailure))]
    eStatus_FailedDeviceFailure = 13,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedLowConductivity))]
    eStatus_FailedLowConductivity = 14,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedMeasurementFailure))]
    eStatus_FailedMeasurementFailure = 15,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedDMMCommunicationFailure))]
    eStatus_FailedDMMCommunicationFailure = 16,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.FailedOutsideTolerance))]
    eStatus_FailedOutsideTolerance = 17
  }
}
