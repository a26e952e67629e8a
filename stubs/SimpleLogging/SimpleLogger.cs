// Stand-in for the maker's SimpleLogging library (namespace SimpleLogging): SimpleLogger, a plain text
// log file, written from the InMotion service's calls; not the library.
using System;
using System.Globalization;
using System.IO;

namespace SimpleLogging
{
    /// <summary>
    /// Writes lines to the file &lt;path&gt;/&lt;name&gt;_&lt;yyyyMMdd_HHmmss&gt;.log. A path written
    /// with Windows separators is taken the same way on other systems.
    /// </summary>
    public class SimpleLogger
    {
        private readonly object sync = new object();
        private StreamWriter writer;

        /// <summary>
        /// The file, once created.
        /// </summary>
        public string FileName { get; private set; }

        /// <param name="path">Folder of the log file; it is created if missing</param>
        /// <param name="name">First part of the file name</param>
        /// <param name="autoFlush">Whether every line is written to disk at once</param>
        public SimpleLogger(string path, string name, bool autoFlush)
        {
            string folder = Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(folder);
            FileName = Path.Combine(folder, name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".log");
            writer = new StreamWriter(FileName, true) { AutoFlush = autoFlush };
        }

        /// <summary>
        /// Appends one line; with addTimestamp it starts with the local time and a semicolon.
        /// </summary>
        public void logData(string data, bool addTimestamp)
        {
            lock (sync)
            {
                if (writer == null)
                {
                    throw new ObjectDisposedException(nameof(SimpleLogger));
                }
                writer.WriteLine(addTimestamp ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + ";" + data : data);
            }
        }

        public void closeFile()
        {
            lock (sync)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }
    }
}
