namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity
{
    /// <summary>
    /// The step the level sensitivity adjustment is at. The activity steps through the values by
    /// adding or subtracting one: from an empty pan, each position (center, left rear, left front,
    /// right rear, right front) is zeroed, loaded, read, unloaded and read, then the screw prompts
    /// follow.
    /// </summary>
    public enum LevelSensitivityAdjustmentState
    {
        Undefined,
        AwaitingStart,
        ApplyReferenceWeight,
        EmptyThePan,
        Awaiting_WeightCenter_Zeroing,
        Awaiting_WeightCenter_Load,
        Awaiting_WeightCenter_LoadRead,
        Awaiting_WeightCenter_Unload,
        Awaiting_WeightCenter_UnloadRead,
        Awaiting_WeightLeftRear_Zeroing,
        Awaiting_WeightLeftRear_Load,
        Awaiting_WeightLeftRear_LoadRead,
        Awaiting_WeightLeftRear_Unload,
        Awaiting_WeightLeftRear_UnloadRead,
        Awaiting_WeightLeftFront_Zeroing,
        Awaiting_WeightLeftFront_Load,
        Awaiting_WeightLeftFront_LoadRead,
        Awaiting_WeightLeftFront_Unload,
        Awaiting_WeightLeftFront_UnloadRead,
        Awaiting_WeightRightRear_Zeroing,
        Awaiting_WeightRightRear_Load,
        Awaiting_WeightRightRear_LoadRead,
        Awaiting_WeightRightRear_Unload,
        Awaiting_WeightRightRear_UnloadRead,
        Awaiting_WeightRightFront_Zeroing,
        Awaiting_WeightRightFront_Load,
        Awaiting_WeightRightFront_LoadRead,
        Awaiting_WeightRightFront_Unload,
        Awaiting_WeightRightFront_UnloadRead,
        TurnLeftScrewOneHalfClockwise,
        TurnLeftScrewFullCounterClockwise,
        TurnLeftScrewOneHalfClockwiseOrigPos,
        TurnRightScrewFullClockwise,
        TurnRightScrewOneHalfCounterClockwiseOrigPos,
        BalanceLeveled,
        TurnIdentifiedScrews,
        IdentifiedWeights,
        Finished
    }
}
