using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// The documents of a workflow with the titles shown above them. The list is visible while at
    /// least one of its items is.
    /// </summary>
    public class MediaItemList : IMediaItemList
    {
        private readonly IMediaManager _mediaManager;
        private readonly List<IMediaItem> _mediaItems = new List<IMediaItem>();

        public MediaItemList(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
            Title = "";
            MediaInstructionTitle = "";
        }

        /// <summary>
        /// Title of the list of documents.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Title of the media instruction of the workflow.
        /// </summary>
        public string MediaInstructionTitle { get; private set; }

        public IReadOnlyList<IMediaItem> MediaItems
        {
            get { return _mediaItems; }
        }

        public bool IsVisibleList
        {
            get { return _mediaItems.Any(item => item.IsVisible); }
        }

        public void AddMediaItem(IMediaItem mediaItem)
        {
            _mediaItems.Add(mediaItem);
        }

        public void SetMediaInstructionTitle(string title)
        {
            MediaInstructionTitle = title;
        }

        public void SetMediaInstructionsTitle(string title)
        {
            Title = title;
        }
    }
}
