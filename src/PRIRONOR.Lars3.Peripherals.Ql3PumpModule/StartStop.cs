/*
 * Internal stop or start state, with Stop fixed at 0 and Start at 1.
 */
namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    internal enum StartStop
    {
        Stop = 0,
        Start = 1,
    }
}
