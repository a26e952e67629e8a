using System;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// A backup folder found on the checkweigher or imported from disk, as listed by the backup activity.
    /// </summary>
    public interface IBackup : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the name of the backup folder.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the folder of the backup, on the device or on disk.
        /// </summary>
        string Directory { get; }

        /// <summary>
        /// Gets the creation time, to the second.
        /// </summary>
        DateTime Created { get; }

        /// <summary>
        /// Gets whether the backup is already stored in the DSM.
        /// </summary>
        Status Status { get; }

        /// <summary>
        /// Gets or sets whether the backup is selected for storing.
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// Gets whether the backup can be selected.
        /// </summary>
        bool IsSelectable { get; }

        /// <summary>
        /// Gets or sets the remarks stored with the backup.
        /// </summary>
        string Remarks { get; set; }

        /// <summary>
        /// Gets whether the backup can no longer be edited.
        /// </summary>
        bool IsReadonly { get; }
    }
}
