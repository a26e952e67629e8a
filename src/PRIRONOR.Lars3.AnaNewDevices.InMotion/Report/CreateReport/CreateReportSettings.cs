/*
 * Holds the user-editable values of the report, with validation in every setter: invalid input
 * throws ArgumentException and leaves the stored value unchanged, and a change notification is
 * raised only when the stored text actually changes. The constructor computes default values,
 * Reset copies them into the current fields without notifications, and HasModifications compares
 * the current fields against those defaults.
 */
using System;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  public class CreateReportSettings : ObservableObject {

    public string NextServiceDate {
      get { return _nextServiceDate; }
      set {
        // The input is normalized to yyyy-MM-dd before comparison, so two spellings of the same
        // day raise no change.
        var nextServiceDateString = GetFormattedDate(value, true);
        if(!Equals(nextServiceDateString, _nextServiceDate)) {
          _nextServiceDate = nextServiceDateString;
          RaisePropertyChanged("NextServiceDate");
        }
      }
    }

    public string Type {
      get { return _type; }
      set {
        CheckText(value, 50);
        if(value != _type) {
          _type = value;
          RaisePropertyChanged("Type");
        }
      }
    }

    public string SerialNumber {
      get { return _serialNumber; }
      set {
        CheckText(value, 50);
        if(value != _serialNumber) {
          _serialNumber = value;
          RaisePropertyChanged("SerialNumber");
        }
      }
    }

    public string SwVersion {
      get { return _swVersion; }
      set {
        CheckText(value, 50);
        if(value != _swVersion) {
          _swVersion = value;
          RaisePropertyChanged("SwVersion");
        }
      }
    }

    public string Remarks {
      get { return _remarks; }
      set {
        // Remarks allow 300 characters; the other three text fields allow 50.
        CheckText(value, 300);
        if(value != _remarks) {
          _remarks = value;
          RaisePropertyChanged("Remarks");
        }
      }
    }

    /// <summary>
    /// DateTime.Parse uses the current culture. A null or unparsable date throws ArgumentException
    /// when requiresValidDate is set; otherwise it yields an empty string. With both flags set, the
    /// day must be after today: today's date throws, tomorrow's is accepted.
    /// </summary>
    private string GetFormattedDate(string date, bool requiresValidDate, bool mustBeInTheFuture = true) {
      string result;
      var inputTime = DateTime.MinValue;
      try {
        inputTime = DateTime.Parse(date);
        result = inputTime.ToString(requiresValidDate ? "yyyy-MM-dd" : "dd-MM-yyyy");
      }
      catch {
        if(requiresValidDate) throw new ArgumentException(WorkflowBaseText.InvalidDate);
        result = string.Empty;
      }
      // The non-short-circuit & on two bools gives the same result as &&; a failed parse never
      // gets here with requiresValidDate set, because the catch has already thrown.
      if(mustBeInTheFuture & requiresValidDate) {
        if(inputTime <= DateTime.Today) throw new ArgumentException(WorkflowBaseText.ArgumentExceptionDateMustBeInFuture);
      }
      return result;
    }

    private void CheckText(string inputString, int maximumLength) {
      // The character test runs first, so an over-long value that contains a forbidden character
      // reports the character error.
      if(inputString.IndexOfAny(SpecialCharacters) != -1) throw new ArgumentException(Text.NotAllowedCharacters);
      if(inputString.Length > maximumLength) throw new ArgumentException(string.Format(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionMaxCharacters, maximumLength));
    }

    public CreateReportSettings() {
      // Default next service date: one year ahead, moved to the last day of that month.
      var nextServiceDate = DateTime.Today.AddYears(1);
      var daysInMonth = DateTime.DaysInMonth(nextServiceDate.Year, nextServiceDate.Month);
      _defaultNextServiceDate = new DateTime(nextServiceDate.Year, nextServiceDate.Month, daysInMonth).ToString("yyyy-MM-dd");
      _defaultType = string.Empty;
      _defaultSerialNumber = string.Empty;
      _defaultSwVersion = string.Empty;
      _defaultRemarks = string.Empty;
    }

    /// <summary>
    /// The current fields stay null until this runs, so HasModifications reads true before the
    /// first Reset.
    /// </summary>
    public void Reset() {
      _nextServiceDate = _defaultNextServiceDate;
      _type = _defaultType;
      _serialNumber = _defaultSerialNumber;
      _swVersion = _defaultSwVersion;
      _remarks = _defaultRemarks;
    }

    public bool HasModifications {
      get {
        return _nextServiceDate != _defaultNextServiceDate ||
               _type != _defaultType ||
               _serialNumber != _defaultSerialNumber ||
               _swVersion != _defaultSwVersion ||
               _remarks != _defaultRemarks;
      }
    }

    private static readonly char[] SpecialCharacters = { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' };

    private string _nextServiceDate;
    private string _type;
    private string _serialNumber;
    private string _swVersion;
    private string _remarks;

    private readonly string _defaultNextServiceDate;
    private readonly string _defaultType;
    private readonly string _defaultSerialNumber;
    private readonly string _defaultSwVersion;
    private readonly string _defaultRemarks;
  }
}
