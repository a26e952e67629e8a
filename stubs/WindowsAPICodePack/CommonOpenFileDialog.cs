// Stand-in for the Windows API Code Pack dialogs (Microsoft.WindowsAPICodePack.Dialogs), written from this program's calls; not the library.
// It shows WPF's own open-folder / open-file dialogs (Windows only).
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// A dialog in which the user picks a folder (<see cref="IsFolderPicker"/>) or a file.
    /// </summary>
    public class CommonOpenFileDialog
    {
        /// <summary>
        /// Gets or sets whether the user picks a folder instead of a file.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// Gets or sets whether the user may pick more than one item.
        /// </summary>
        public bool Multiselect { get; set; }

        /// <summary>
        /// Gets or sets the folder the dialog opens in.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// Gets the path the user picked.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Shows the dialog and waits until the user closes it.
        /// </summary>
        /// <returns><see cref="CommonFileDialogResult.Ok"/> when the user picked an item, else Cancel.</returns>
        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                var folderDialog = new Microsoft.Win32.OpenFolderDialog { InitialDirectory = InitialDirectory, Multiselect = Multiselect };
                if (folderDialog.ShowDialog() != true)
                    return CommonFileDialogResult.Cancel;
                FileName = folderDialog.FolderName;
                return CommonFileDialogResult.Ok;
            }

            var fileDialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = InitialDirectory, Multiselect = Multiselect };
            if (fileDialog.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
