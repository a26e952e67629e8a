using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CreateCertificate
{
    /// <summary>
    /// Contains enum inputs values to create create a certificate
    /// </summary>
    public enum AdditionalCertificateData
    {
        /// <summary>
        /// Contains Next Service Date time
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.NextServiceDate))]
        NextServiceDate,

        /// <summary>
        /// Contains value for reference weight set number
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.WeightSetNo))]
        ReferenceWeightSetNo,

        /// <summary>
        /// Contains value for reference weight certificate number
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.CertificateNo))]
        ReferenceWeightCertificateNo,

        /// <summary>
        /// Contains Reference Weight Date Of Issue
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.DateOfIssue))]
        ReferenceWeightDateOfIssue,

        /// <summary>
        /// Contains Reference Weight Calibration Due Date
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.CalibrationDueDate))]
        ReferenceWeightCalibrationDueDate,

        /// <summary>
        /// Contains remarks
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.RemarksTitle))]
        Remarks,

        /// <summary>
        /// Contains the software version read from the instrument
        /// </summary>
        SoftwareVersion,

        /// <summary>
        /// Contains the hardware version read from the instrument
        /// </summary>
        HardwareVersion,

        /// <summary>
        /// Contains the rack type read from the instrument
        /// </summary>
        RackType,

        /// <summary>
        /// Contains the operating hours read from the instrument
        /// </summary>
        OperatingHours,

        /// <summary>
        /// Contains the last service date read from the instrument
        /// </summary>
        LastServiceDate,

        /// <summary>
        /// Contains whether all required parts were detected, else the missing ones
        /// </summary>
        RequiredPartsDetected,

        /// <summary>
        /// Contains the type the technician entered
        /// </summary>
        Type,

        /// <summary>
        /// Contains the serial number the technician entered
        /// </summary>
        SerialNumber,

        /// <summary>
        /// Contains the instrument software version the technician entered
        /// </summary>
        InstrumentSoftwareVersion
    }
}
