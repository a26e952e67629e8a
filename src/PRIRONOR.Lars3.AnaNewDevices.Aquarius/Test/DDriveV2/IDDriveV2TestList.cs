using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2
{
    /// <summary>
    /// The dDrive tests of firmware V2 and later.
    /// </summary>
    public interface IDDriveV2TestList : IDDriveTestBaseList
    {
    }
}
