namespace PRIRONOR.Lars3.Balance.FileDownload
{
    /// <summary>
    /// The step the file download is at.
    /// </summary>
    public enum FileDownloadState
    {
        DownloadCompleted,
        DownloadFailed,
        Downloading,
        NoFileFound,
        SelectFile
    }
}
