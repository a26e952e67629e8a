using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// Workflow item for the question whether a calibration certificate was performed. It runs no
    /// activity: the answer is set on the dashboard through CertificatePerformed, which completes
    /// the item. It is optional and open for an answer until IsFinal is set.
    /// </summary>
    public class CertificateWorkflowItem : WorkflowItemBase
    {
        private readonly string _name;
        private bool? _certificatePerformed;
        private bool _isFinal;

        public CertificateWorkflowItem(Chapter chapter, string name = null)
            : base(chapter)
        {
            _name = name ?? Text.CalibrationCertificatePerformed;
        }

        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Null until answered. Answering yes passes the item; answering no makes it not available.
        /// Either answer completes the item.
        /// </summary>
        public bool? CertificatePerformed
        {
            get { return _certificatePerformed; }
            set
            {
                _certificatePerformed = value;
                RaisePropertyChanged(nameof(CertificatePerformed));
                if (value.HasValue)
                {
                    Result = value.Value ? ExecutorResult.Passed : ExecutorResult.NotAvailable;
                    RaiseCompleted();
                }
            }
        }

        /// <summary>
        /// Once final, the answer can no longer be changed.
        /// </summary>
        public bool IsFinal
        {
            get { return _isFinal; }
            set
            {
                if (value != _isFinal)
                {
                    _isFinal = value;
                    RaisePropertyChanged(nameof(IsFinal));
                }
            }
        }

        /// <summary>
        /// The certificate has no activity of its own.
        /// </summary>
        public override IActivity Start()
        {
            return null;
        }
    }
}
