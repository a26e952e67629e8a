using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2
{
    /// <summary>
    /// The terminal tests of firmware V2 and later.
    /// </summary>
    public interface ITerminalV2TestList : ITerminalV2TestBaseList
    {
    }
}
