using System;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The status the inclinometer of the balance reports (XP2301). OK means it reports nothing;
    /// LevelOk is a flag that can come with other values; values from Error up are errors.
    /// </summary>
    [Flags]
    public enum InclinometerStatus
    {
        OK = 0,
        LevelOk = 1,
        AwaitingOffCenteredLevelIndicator = 2,
        AwaitingCenteredLevelIndicator = 4,
        AlignmentDone = 8,
        Error = 16
    }
}
