using Prism.Commands;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// A document offered in the media list of a workflow, opened through the media manager by its
    /// key.
    /// </summary>
    public class MediaItem : IMediaItem
    {
        private readonly IMediaManager _mediaManager;
        private readonly bool _isVisible;
        private readonly bool _isOnlyVisibleIfHyperLinkIsPresent;

        public MediaItem(string documentName, string documentKey, IMediaManager mediaManager, bool isVisible = true, bool isOnlyVisibleIfHyperLinkIsPresent = false)
        {
            DocumentName = documentName;
            DocumentKey = documentKey;
            _mediaManager = mediaManager;
            _isVisible = isVisible;
            _isOnlyVisibleIfHyperLinkIsPresent = isOnlyVisibleIfHyperLinkIsPresent;
            OpenCommand = new DelegateCommand(Open, () => IsDocumentAvailable);
            OpenWithPathCommand = new DelegateCommand(OpenWithPath, () => !string.IsNullOrEmpty(DocumentPath));
        }

        public string DocumentName { get; }

        public string DocumentKey { get; }

        /// <summary>
        /// A path to open the document from instead of its key; none is set by default.
        /// </summary>
        public string DocumentPath { get; set; }

        /// <summary>
        /// An item that needs a hyperlink is shown only while the media manager has a link for it.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible && (!_isOnlyVisibleIfHyperLinkIsPresent || IsLinkAvailable); }
        }

        public DelegateCommand OpenCommand { get; }

        public DelegateCommand OpenWithPathCommand { get; }

        public bool IsDocumentAvailable
        {
            get { return _mediaManager != null && _mediaManager.IsDocumentAvailable(DocumentKey); }
        }

        public bool IsLinkAvailable
        {
            get { return _mediaManager != null && _mediaManager.IsLinkAvailable(DocumentKey); }
        }

        private void Open()
        {
            _mediaManager.OpenDocument(DocumentKey);
        }

        private void OpenWithPath()
        {
            _mediaManager.OpenDocument(DocumentName, DocumentPath);
        }
    }
}
