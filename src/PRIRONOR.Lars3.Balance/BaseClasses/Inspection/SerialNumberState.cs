namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection
{
    /// <summary>
    /// The step the serial number activity is at. It starts in Editing.
    /// </summary>
    public enum SerialNumberState
    {
        Editing,
        AwaitingApprovedModeSwitch,
        AwaitingModeSwitch,
        Downloading,
        Error,
        Finished,
        Loading,
        SwitchingMode,
        /// <summary>The editing step, as the pH meter activity names it.</summary>
        Initial = Editing,
        /// <summary>The editing step, as the moisture analyzer activity names it.</summary>
        Initliaize = Editing,
        /// <summary>A failed write that can be tried again (pH meter).</summary>
        Changed = Error,
        /// <summary>Writing the number (moisture analyzer).</summary>
        SetSerialValue = Loading,
        /// <summary>Writing the number (pH meter).</summary>
        ChangingSerialNumber = Loading,
        /// <summary>The number is written (moisture analyzer).</summary>
        Completed = Finished,
        /// <summary>The number is written (pH meter).</summary>
        SerialNumberChanged = Finished
    }
}
