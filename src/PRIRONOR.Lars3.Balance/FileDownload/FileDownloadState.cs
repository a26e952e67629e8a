namespace PRIRONOR.Lars3.Balance.FileDownload
{
    /// <summary>
    /// The step the file download is at.
    /// </summary>
    public enum FileDownloadState
    {
        SelectFile,
        DownloadCompleted,
        DownloadFailed,
        Downloading,
        NoFileFound
    }
}
