using System;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
  #region ExtendedCalibration Class

  /// <summary>
  /// Defines an ExtendedCalibration which implements <see cref="IExtendedCalibration"/>.
  /// </summary>
  internal class ExtendedCalibration : IExtendedCalibration
  {
    /// <summary>
    /// Gets or sets if the pair of Id and type is linked with the current tolerance profile.
    /// </summary>
    public bool IsLinkedWithActualToleranceProfile { get; set; }

    /// <summary>
    /// Gets or sets the Id of the calibration.
    /// </summary>
    public ulong Id { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="CalibrationType" /> of the calibration.
    /// </summary>
    public CalibrationType Type { get; set; }

    /// <summary>
    /// Gets or sets the CertificateId of the calibration.
    /// </summary>
    public string CertificateId { get; set; }
    
    /// <summary>
    /// Gets or sets the Description of the calibration.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the calibration date.
    /// </summary>
    public DateTime CalibrationDate { get; set; }

    /// <summary>
    /// Gets or sets the next calibration due date.
    /// </summary>
    public DateTime NextCalibrationDueDate { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="CalibrationValidity"/> of the calibration with current <see cref="Weighing.WeighingSetting"/>.
    /// </summary>
    public CalibrationValidity Validity { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="Weighing.WeighingSetting"/> store at the moment of calibration.
    /// </summary>
    public WeighingSetting WeighingSetting { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether determines if the profile is allowed to delete.
    /// </summary>
    /// <remarks>
    /// Currently only Current CalibrationSetting is not allowed to delete.
    /// </remarks>
    public bool IsAllowedToDelete { get; set; }
  }
  #endregion
}
