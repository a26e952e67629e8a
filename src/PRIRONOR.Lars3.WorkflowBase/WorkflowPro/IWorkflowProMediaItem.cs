using System.Collections.Generic;
using Prism.Commands;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// Provides data and functions for a media item.
    /// </summary>
    public interface IMediaItem
    {
        /// <summary>
        /// Gets the name of the document.
        /// </summary>
        string DocumentName { get; }

        /// <summary>
        /// Gets the key of the document.
        /// </summary>
        string DocumentKey { get; }

        /// <summary>
        /// Gets the path of the document.
        /// </summary>
        string DocumentPath { get; }

        /// <summary>
        /// Gets a value indicating whether the item is visible or not.
        /// </summary>
        /// <value>
        /// A value indicating whether the item is visible or not.
        /// </value>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the open document command.
        /// </summary>
        DelegateCommand OpenCommand { get; }

        /// <summary>
        /// Gets the open document from path command.
        /// </summary>
        DelegateCommand OpenWithPathCommand { get; }

        /// <summary>
        /// Gets a value indicating whether [document available].
        /// </summary>
        bool IsDocumentAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether [link available].
        /// </summary>
        bool IsLinkAvailable { get; }
    }

    /// <summary>
    /// Provides data and functions for a list of media item.
    /// </summary>
    public interface IMediaItemList
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the media items.
        /// </summary>
        IReadOnlyList<IMediaItem> MediaItems { get; }

        /// <summary>
        /// Gets a value indicating whether [is visible list].
        /// </summary>
        bool IsVisibleList { get; }
    }
}
