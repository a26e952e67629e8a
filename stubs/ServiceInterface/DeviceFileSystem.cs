// Stand-in for the maker's ServiceInterface library (the file systems of a G5 instrument), written from this
// program's calls; not the library.
namespace ServiceInterface
{
    /// <summary>
    /// The file systems of an instrument that files are listed in, pushed to, pulled from and deleted from.
    /// </summary>
    public enum DeviceFileSystem
    {
        Application,
        DataFlash,
        FileTransfer,
        INIFFSv,
        Local,
        LocalTemporary,
        Module,
        PreCommonData,
        Storage,
        Stp,
        Temp,
        TempDir,
        USER,
        UTILITY_FILE_SYSTEM,
        UserData,
        UserMemory,
        WORKSPACE
    }
}
