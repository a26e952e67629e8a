/*
 * Exposes the closing steps as a sequence of checklist items from the Activity.Checklist
 * namespace.
 */
using System.Collections.Generic;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    public interface IClosingStepsList : IUniqueExtension
    {
        #region  Public Propeties

        IEnumerable<IChecklistItem> Checklist { get; }

        #endregion  Public Propeties
    }
}
