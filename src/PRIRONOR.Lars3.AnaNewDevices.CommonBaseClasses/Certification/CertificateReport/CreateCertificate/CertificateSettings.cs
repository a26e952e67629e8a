using System;
using System.Globalization;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate
{
    /// <summary>
    /// The entries of the technician that go into the certificate: the next service date (stored as
    /// "yyyy-MM-dd") and the remarks. Invalid input throws <see cref="ArgumentException"/>.
    /// </summary>
    public class CertificateSettings : ObservableObject
    {
        private const int MaxRemarksLength = 300;
        private static readonly char[] SpecialCharacters = { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' };

        private readonly string _defaultNextServiceDate;
        private string _nextServiceDate;
        private string _remarks = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateSettings"/> class. The next service
        /// date defaults to the last day of the month one year ahead.
        /// </summary>
        public CertificateSettings()
        {
            var nextYear = DateTime.Today.AddYears(1);
            _defaultNextServiceDate = new DateTime(nextYear.Year, nextYear.Month, DateTime.DaysInMonth(nextYear.Year, nextYear.Month))
                .ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            _nextServiceDate = _defaultNextServiceDate;
        }

        /// <summary>
        /// Gets or sets the next service date ("yyyy-MM-dd"); any text that reads as a date is taken.
        /// </summary>
        public string NextServiceDate
        {
            get { return _nextServiceDate; }
            set
            {
                DateTime date;
                if (value == null || !DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                    && !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    throw new ArgumentException(WorkflowBaseText.InvalidDate);
                }
                var text = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (text == _nextServiceDate) return;
                _nextServiceDate = text;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the remarks (at most 300 characters, none of \ / : * ? ' " | &amp; &lt; &gt;).
        /// </summary>
        public string Remarks
        {
            get { return _remarks; }
            set
            {
                var text = value ?? string.Empty;
                if (text.IndexOfAny(SpecialCharacters) != -1)
                {
                    throw new ArgumentException(Lars3.Properties.Text.NotAllowedCharacters);
                }
                if (text.Length > MaxRemarksLength)
                {
                    throw new ArgumentException(string.Format(Lars3.Properties.Text.ArgumentExceptionMaxCharacters, MaxRemarksLength));
                }
                if (text == _remarks) return;
                _remarks = text;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value whether an entry differs from its default.
        /// </summary>
        public bool HasModifications => _nextServiceDate != _defaultNextServiceDate || _remarks != string.Empty;

        /// <summary>
        /// Sets all entries back to their defaults.
        /// </summary>
        public void Reset()
        {
            _nextServiceDate = _defaultNextServiceDate;
            _remarks = string.Empty;
            RaisePropertyChanged(nameof(NextServiceDate));
            RaisePropertyChanged(nameof(Remarks));
        }
    }
}
