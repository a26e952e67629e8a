/*
 * Gathers instrument data through IInMotionCommunication when the activity initializes, keeps each
 * value as a report Text item, and writes them to the customer report file when the user proceeds.
 * OnInitializeAsync fills the private item fields and the instrument's next service date.
 * ProceedAsync then calls CreateCustomerReportEntry, which puts those stored items together with
 * the user's CreateReportSettings values into one CertificateData section. If report creation
 * failed, proceeding instead writes a Suspend workflow-control record with a timestamp.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using inMotionService;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using PRIRONOR.Lars3.WorkflowBase.Report.CreateCertificate;
using Text = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  public class CreateReportActivity : CreateRecordBaseActivity {
    public CreateReportActivity(ICustomerReportFileHandler customerReportFileHandler, CreateReportSettings createReportSettings,
                                IInMotionCommunication inMotionCommunication) : base(customerReportFileHandler) {
      _customerReportFileHandler = customerReportFileHandler;
      _inMotionCommunication = inMotionCommunication;
      Settings = createReportSettings;
      // Reset restores the settings defaults, so every new activity starts unmodified and
      // HasUnsavedData reads false until the user edits something.
      Settings.Reset();
    }

    public override string Name { get{ return Properties.InMotionText.CreateReportTitle; } }

    /// <summary>
    /// True means the report's next service date comes from the user-edited
    /// Settings.NextServiceDate; PmCreateReportActivity overrides it to false so the
    /// instrument-reported date is used instead.
    /// </summary>
    public virtual bool ShowServiceDates { get{ return true; } }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken) {
      var nextServiceDate = await _inMotionCommunication.GetNextServiceDateAsync(cancellationToken);
      // The instrument reports dates as dd.MM.yyyy; this one is stored as yyyy-MM-dd, the same
      // layout CreateReportSettings produces, so either source can fill the NextServiceDate item.
      // ParseExact throws FormatException on any other layout, which ends initialization.
      _nextServiceDate = DateTime.ParseExact(nextServiceDate, "dd.MM.yyyy", CultureInfo.InvariantCulture).
                                  ToString("yyyy-MM-dd");
      var instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
      // These two calls pass the activity's CancellationTokenSource token, not the
      // cancellationToken parameter.
      var rack = (await _inMotionCommunication.GetRackTypeAndInfo(CancellationTokenSource.Token)).type.GetDescription();
      var result = await _inMotionCommunication.HwDetectionCheck(CancellationTokenSource.Token);

      // Only components reported as requiredMissing count as missing parts. Each one becomes
      // "<description> <Missing text>".
      var requiredPartsMissing = result.componentList
                                       .Where(component => component.Value == EInMotionComponentStatus.requiredMissing)
                                       .Select(
                                        component => component.Key.GetDescription() + " " + Properties.InMotionText.Missing).ToList();

      // Here and for the hardware version and rack type, only an exact empty string is replaced by
      // the NAbig text; a null value is passed through as is.
      _swVersion = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.SoftwareVersion),
        string.Empty,
        instrumentInfo.softwareVersion == string.Empty ? WorkflowBaseText.NAbig : instrumentInfo.softwareVersion
      );
      _hwVersion = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.HardwareVersion),
        string.Empty,
        instrumentInfo.hardwareVersion == string.Empty ? WorkflowBaseText.NAbig : instrumentInfo.hardwareVersion
      );
      _rackType = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.RackType),
        string.Empty,
        rack == string.Empty ? WorkflowBaseText.NAbig : rack
      );
      _operatingHours = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.OperatingHours),
        string.Empty,
        (await _inMotionCommunication.GetOperatingHours(cancellationToken)).ToString()
      );
      // Unlike the next service date, the last service date is written as dd-MM-yyyy.
      _lastServiceDate = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.LastServiceDate),
        string.Empty,
        (DateTime.ParseExact(await _inMotionCommunication.GetLastServiceDateAsync(cancellationToken), "dd.MM.yyyy", CultureInfo.InvariantCulture)).ToString("dd-MM-yyyy")
      );
      // Example: with no required component missing the value is Yes; with two missing it is
      // "<first> <Missing>, <second> <Missing>", joined by comma and space.
      _requiredPartsDetected = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.RequiredPartsDetected),
        string.Empty,
        requiredPartsMissing.Count == 0 ? PRIRONOR.Lars3.Balance.Properties.Text.Yes : string.Join(", ", requiredPartsMissing.ToArray())
      );
      // Runs only after every value above has been read; any failed call or parse throws before
      // the base initialization is reached.
      await base.OnInitializeAsync(cancellationToken);
    }

    /// <summary>
    /// Only WaitForCreating and CreatingFailed write to the report file; in every state the base
    /// ProceedAsync runs afterwards.
    /// </summary>
    public override async Task ProceedAsync() {
      switch(State) {
        case CreateRecordState.WaitForCreating: {
          CreateCustomerReportEntry();
          break;
        }
        case CreateRecordState.CreatingFailed: {
          var record = new Section(
            TypeOfControl.WorkflowControl.ToString(),
            TypeOfWorkflowControl.Suspend.ToString()
          );
          // Local time with four fractional-second digits, formatted by XmlConvert.
          var dateTime = XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ss.ffff");
          ICustomerReportItem text = new Text("TimeStamp", dateTime);
          record.addChild(ref text);
          _customerReportFileHandler.AddDataToFile(record);
          break;
        }
      }

      await base.ProceedAsync();
    }

    public override bool HasUnsavedData { get { return Settings.HasModifications; } }

    private void CreateCustomerReportEntry() {
      // Children are added in report order: the six items read from the instrument, then next
      // service date, type, serial number, instrument software version and remarks.
      var section = new Section("CertificateData", "AdditionalCertificateData");
      section.addChild(ref _swVersion);
      section.addChild(ref _hwVersion);
      section.addChild(ref _rackType);
      section.addChild(ref _operatingHours);
      section.addChild(ref _lastServiceDate);
      section.addChild(ref _requiredPartsDetected);
      // Both sources are yyyy-MM-dd text: the settings value via
      // CreateReportSettings.GetFormattedDate, the instrument value via OnInitializeAsync.
      ICustomerReportItem nextServicedate = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.NextServiceDate),
        string.Empty,
       ShowServiceDates ? Settings.NextServiceDate : _nextServiceDate);
      section.addChild(ref nextServicedate);
      // As during initialization, only an exact empty string becomes NAbig.
      ICustomerReportItem type = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.Type),
        string.Empty,
        Settings.Type == string.Empty ? WorkflowBaseText.NAbig : Settings.Type
      );
      section.addChild(ref type);
      ICustomerReportItem serialNumber = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.SerialNumber),
        string.Empty,
        Settings.SerialNumber == string.Empty ? WorkflowBaseText.NAbig : Settings.SerialNumber
      );
      section.addChild(ref serialNumber);
      ICustomerReportItem swVersion = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.InstrumentSoftwareVersion),
        string.Empty,
        Settings.SwVersion == string.Empty ? WorkflowBaseText.NAbig : Settings.SwVersion
      );
      section.addChild(ref swVersion);
      ICustomerReportItem remarks = new Text(
        Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.Remarks),
        string.Empty,
        Settings.Remarks == string.Empty ? WorkflowBaseText.NAbig : Settings.Remarks
      );
      section.addChild(ref remarks);
      _customerReportFileHandler.AddDataToFile(section);
    }

    /// <summary>
    /// Instrument-reported next service date in yyyy-MM-dd form, written only when ShowServiceDates
    /// is false.
    /// </summary>
    private string _nextServiceDate;
    public readonly CreateReportSettings Settings;
    private readonly ICustomerReportFileHandler _customerReportFileHandler;
    private readonly IInMotionCommunication _inMotionCommunication;
    private ICustomerReportItem _swVersion;
    private ICustomerReportItem _hwVersion;
    private ICustomerReportItem _rackType;
    private ICustomerReportItem _operatingHours;
    private ICustomerReportItem _lastServiceDate;
    private ICustomerReportItem _requiredPartsDetected;
  }
}
