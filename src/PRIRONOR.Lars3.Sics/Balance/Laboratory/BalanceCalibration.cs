using System;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// A calibration kept in the laboratory balance; Id 0 marks one the balance has not stored
    /// yet.
    /// </summary>
    public class BalanceCalibration : ICalibration
    {
        public BalanceCalibration(ulong id)
        {
            Id = id;
        }

        public ulong Id { get; }

        public string CertificateId { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public DateTime CalibrationDate { get; set; }

        public DateTime NextCalibrationDueDate { get; set; }

        public CalibrationValidity Validity { get; set; }

        public WeighingSetting WeighingSetting { get; set; } = new WeighingSetting();

        public bool IsAllowedToDelete { get; set; }
    }
}
