// Stand-in for the Windows API Code Pack dialogs (Microsoft.WindowsAPICodePack.Dialogs), written from this program's calls; not the library.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How the user closed a file dialog.
    /// </summary>
    public enum CommonFileDialogResult
    {
        /// <summary>The user chose a file or folder.</summary>
        Ok = 1,
        /// <summary>The user cancelled.</summary>
        Cancel = 2
    }
}
