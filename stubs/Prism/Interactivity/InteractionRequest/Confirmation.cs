// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
using System;
using System.Threading.Tasks;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A notification that the user answers, with the kind of dialog (<see cref="Mode"/>), the
    /// button labels, optional remarks and an optional task to run when the user accepts.
    /// </summary>
    public class Confirmation : Notification, IConfirmation
    {
        /// <summary>
        /// The kind of dialog a confirmation is shown as, i.e. which answers it offers.
        /// </summary>
        public enum ConfirmationMode
        {
            /// <summary>Accept and decline buttons.</summary>
            AcceptDecline,
            /// <summary>A cancel confirmation.</summary>
            Cancel,
            /// <summary>A confirm button and a way to decline.</summary>
            Confirm,
            /// <summary>Confirm and cancel buttons.</summary>
            ConfirmCancel,
            /// <summary>A confirmation question.</summary>
            Confirmation,
            /// <summary>A notification that is only acknowledged.</summary>
            Notification,
            /// <summary>A message that is only acknowledged.</summary>
            Notify,
            /// <summary>OK and cancel buttons.</summary>
            OkCancel,
            /// <summary>A warning to accept or cancel.</summary>
            Warning,
            /// <summary>Yes and no buttons.</summary>
            YesNo
        }

        /// <summary>
        /// Creates a confirmation shown in the given mode.
        /// </summary>
        public Confirmation(ConfirmationMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Gets the kind of dialog this confirmation is shown as.
        /// </summary>
        public ConfirmationMode Mode { get; }

        /// <inheritdoc />
        public bool Confirmed { get; set; }

        /// <summary>
        /// Gets or sets the label of the accept button; null for the mode's own label.
        /// </summary>
        public string AcceptLabel { get; set; }

        /// <summary>
        /// Gets or sets the label of the cancel button; null for the mode's own label.
        /// </summary>
        public string CancelLabel { get; set; }

        /// <summary>
        /// Gets or sets the remarks the user may enter (see <see cref="AllowsRemarks"/>).
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Gets or sets whether the user may enter remarks.
        /// </summary>
        public bool AllowsRemarks { get; set; }

        /// <summary>
        /// Gets or sets whether the user may retry.
        /// </summary>
        public bool AllowsRetry { get; set; }

        /// <summary>
        /// Gets or sets the work that the answering view runs (and awaits) when the user accepts.
        /// </summary>
        public Func<IConfirmation, Task> AcceptTask { get; set; }
    }
}
