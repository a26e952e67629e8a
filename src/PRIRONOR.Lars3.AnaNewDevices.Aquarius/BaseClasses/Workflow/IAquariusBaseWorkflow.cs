/*
 * Adds to the certificate workflow a list of inactive chapters, a read-only WorkflowStatus, and
 * methods that set the active, inactive and finished statuses.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    // IAquariusBaseWorkflow is extended from ICertificateAsFoundTestBaseWorkflow
    // - which brings in IWorkflow, ICompletable, INamed, IInitializable, IDataProducer, INotifyPropertyChanged, IUniqueExtension.
    public interface IAquariusBaseWorkflow : ICertificateAsFoundTestBaseWorkflow, IUniqueExtension
    {
        #region  Public Propeties

        /// <summary>
        /// Uses an ObservableCollection, so bound views are notified when chapters are added or
        /// removed.
        /// </summary>
        ObservableCollection<Chapter> InactiveChapters { get; }

        WorkflowStatus Status { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// There is one method for each of the three WorkflowStatus members.
        /// </summary>
        void SetToActive();
        void SetToInactive();
        void SetToFinished();
        #endregion
    }
}
