using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    /// <summary>
    /// The terminal checks the technician answers by hand (firmware before V2).
    /// </summary>
    public interface IFunctionalTestsTerminalList : IMultipleBaseChecklist
    {
    }
}
