/*
 * Copies a directory tree. It creates the destination, copies every file with overwrite and
 * recurses into each subfolder, rebuilding the child paths from the folder's last path segment.
 */
using System.IO;
using System.Linq;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Provides methods for handling files and directories.
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Copies a directory recusively.
        /// </summary>
        /// <param name="sourceDirectory">Name of the source directory.</param>
        /// <param name="destinationDirectory">Name of the destination directory.</param>
        public static void CopyDirectoryRecursively(string sourceDirectory, string destinationDirectory)
        {
            //Create all of the directories
            Directory.CreateDirectory(destinationDirectory);
            //Copy all the files & Replaces any files with the same name
            foreach (var file in Directory.GetFiles(sourceDirectory))
            {
                // Only the file name is kept, so each file lands directly in the destination
                // folder at this level.
                var dest = Path.Combine(destinationDirectory, Path.GetFileName(file));
                File.Copy(file, dest, true);
            }
            foreach (var folder in Directory.GetDirectories(sourceDirectory))
            {
                var name = folder.Split(Path.DirectorySeparatorChar).Last();
                // Both paths are rebuilt from the last segment, so source/B is copied into
                // destination/B, one level deeper on each call.
                CopyDirectoryRecursively(Path.Combine(sourceDirectory, name), Path.Combine(destinationDirectory, name));
            }
        }
    }
}
