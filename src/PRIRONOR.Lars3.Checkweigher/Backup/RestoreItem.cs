using System;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// A backup on record in the DSM, with the local archive it is downloaded to.
    /// </summary>
    public class RestoreItem : ObservableObject
    {
        private bool _isDownloaded;
        private bool _isDownloading;
        private string _remarks;

        /// <summary>
        /// Gets or sets the time stamp of the backup.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Gets or sets the file of the backup in the DSM storage.
        /// </summary>
        public string DsmFile { get; set; }

        /// <summary>
        /// Gets or sets the local archive of the backup.
        /// </summary>
        public string LocalFile { get; set; }

        /// <summary>
        /// Gets or sets whether the local archive exists.
        /// </summary>
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                _isDownloaded = value;
                RaisePropertyChanged(nameof(IsDownloaded));
            }
        }

        /// <summary>
        /// Gets or sets whether the archive is being downloaded.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                _isDownloading = value;
                RaisePropertyChanged(nameof(IsDownloading));
            }
        }

        /// <summary>
        /// Gets or sets the remarks read from the archive's metadata.
        /// </summary>
        public string Remarks
        {
            get => _remarks;
            set
            {
                _remarks = value;
                RaisePropertyChanged(nameof(Remarks));
            }
        }
    }
}
