using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Calibration
{
    /// <summary>
    /// A calibration kept in the balance: its certificate, dates, validity and the weighing
    /// settings it was made with.
    /// </summary>
    public interface ICalibration
    {
        ulong Id { get; }

        string CertificateId { get; set; }

        string Description { get; set; }

        DateTime CalibrationDate { get; set; }

        DateTime NextCalibrationDueDate { get; set; }

        CalibrationValidity Validity { get; set; }

        WeighingSetting WeighingSetting { get; set; }

        bool IsAllowedToDelete { get; set; }
    }
}
