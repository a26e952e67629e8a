using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    /// <summary>
    /// The burette tests of the single burette test activity.
    /// </summary>
    public interface IBuretteTestList : IBuretteTestBaseList
    {
    }
}
