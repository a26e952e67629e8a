namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A request the user made while an activity runs, handled when the activity gets to it.
    /// </summary>
    public enum AsyncRequest
    {
        None,
        ConfirmPanEmpty,
        ConfirmSettings,
        Finish,
        Repeat,
        Reset,
        TakeWeight,
        Undo,
        AwaitingStartService,
        Cancel,
        ClearTareWeight,
        Confirm,
        ConfirmEmptyPan,
        ConfirmInternalWeightOverload,
        ConfirmPreloadOnPan,
        ConfirmTareWeight,
        CreateRecord,
        Nothing,
        ReadPosition,
        Reconnect,
        StartService,
        Complete,
        Start,
        Unload,
        Zero
    }
}
