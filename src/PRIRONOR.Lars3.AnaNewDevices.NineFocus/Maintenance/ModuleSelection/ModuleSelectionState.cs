namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection
{
    /// <summary>
    /// Describes the status of the module selection flow.
    /// </summary>
    public enum ModuleSelectionState
    {
        /// <summary>
        /// This is the only member, so its value is 0 and a default ModuleSelectionState equals
        /// ReadyToFinishState.
        /// </summary>
        ReadyToFinishState,
    }
}
