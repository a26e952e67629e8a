namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.Burette
{
    /// <summary>
    /// The calibrations of a reference burette at 10, 50 and 100 % of its volume.
    /// </summary>
    public interface IReferenceBuretteCalibrationList : IBuretteCalibrationBaseList
    {
    }
}
