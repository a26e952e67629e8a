/*
 * Internal open or close state, with Open fixed at 0 and Close at 1.
 */
namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    internal enum OpenClose
    {
        Open = 0,
        Close = 1,
    }
}
