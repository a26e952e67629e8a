namespace PRIRONOR.Lars3.Balance.Checklist.FinalSteps
{
    using System.Collections.Generic;

    using PRIRONOR.Lars3.Activity.Checklist;

    /// <summary>
    /// The steps of the final steps checklist; a balance family can supply its own list.
    /// </summary>
    public interface IFinalStepsList
    {
        IEnumerable<IChecklistItem> Checklist { get; }
    }
}
