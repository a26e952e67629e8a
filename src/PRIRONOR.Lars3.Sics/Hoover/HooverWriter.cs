using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;

namespace PRIRONOR.Lars3.Sics.Hoover
{
    /// <summary>
    /// Writes the data file of a Hoover run into the data folder of its settings: text lines (the
    /// header), raw frames and, between EncryptionOnOff(true) and EncryptionOnOff(false), a section
    /// that is written TEA-encrypted in 8-byte blocks.
    /// </summary>
    public class HooverWriter
    {
        // The first commit holds no key of the section; this is the writer's own.
        private static readonly uint[] SectionKey = { 0x48564552, 0x44415441, 0x4C415253, 0x00000003 };

        private readonly IHooverSettings _settings;
        private readonly object _lock = new object();
        private FileStream _stream;
        private MemoryStream _encryptedSection;

        public HooverWriter(IHooverSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            _settings = settings;
        }

        /// <summary>
        /// The file of the run (known after <see cref="Open"/>).
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Creates the file, named after the serial number and the start time.
        /// </summary>
        public void Open()
        {
            Directory.CreateDirectory(_settings.DataFolder);
            var serialNumber = string.IsNullOrEmpty(_settings.SerialNumber) ? "Balance" : _settings.SerialNumber;
            foreach (var invalid in Path.GetInvalidFileNameChars())
            {
                serialNumber = serialNumber.Replace(invalid, '_');
            }

            FilePath = Path.Combine(_settings.DataFolder, "Hoover_" + serialNumber + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".dat");
            _stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_encryptedSection != null)
                {
                    EncryptionOnOff(false);
                }

                _stream?.Dispose();
                _stream = null;
            }
        }

        /// <summary>
        /// Switches the encrypted section on or off; switching it off writes the section.
        /// </summary>
        public void EncryptionOnOff(bool on)
        {
            lock (_lock)
            {
                if (on)
                {
                    _encryptedSection = _encryptedSection ?? new MemoryStream();
                    return;
                }

                if (_encryptedSection == null)
                {
                    return;
                }

                var section = _encryptedSection.ToArray();
                _encryptedSection = null;
                TEA.TEA.Encrypt(section, SectionKey);
                _stream.Write(section, 0, section.Length);
            }
        }

        /// <summary>
        /// Writes the line and a line end; returns the number of bytes written.
        /// </summary>
        public int StoreTextlines(string line)
        {
            return StoreTextRaw(line + "\r\n");
        }

        /// <summary>
        /// Writes each line and a line end; returns the number of bytes written.
        /// </summary>
        public int StoreTextlines(IEnumerable<string> lines)
        {
            int count = 0;
            foreach (var line in lines)
            {
                count += StoreTextlines(line);
            }

            return count;
        }

        /// <summary>
        /// Writes the text as it is; returns the number of bytes written.
        /// </summary>
        public int StoreTextRaw(string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            Write(bytes, 0, bytes.Length);
            return bytes.Length;
        }

        /// <summary>
        /// Writes raw bytes (the frames of the stream).
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            lock (_lock)
            {
                if (_encryptedSection != null)
                {
                    _encryptedSection.Write(data, offset, count);
                }
                else
                {
                    _stream.Write(data, offset, count);
                }
            }
        }
    }
}
