namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// A tolerance profile as it is edited: with its calibration certificate, whether it has
    /// min-weigh settings and the name it is renamed to.
    /// </summary>
    public interface IToleranceProfileExtended : IToleranceProfile
    {
        bool HasMinWeigh { get; set; }

        string CalibrationCertificateId { get; set; }

        string NewToleranceProfileName { get; set; }
    }
}
