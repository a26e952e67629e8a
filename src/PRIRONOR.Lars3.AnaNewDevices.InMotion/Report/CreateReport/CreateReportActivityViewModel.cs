/*
 * Exposes the editable report fields of the activity's CreateReportSettings for binding,
 * registered by property name, and turns the activity state into the instruction and the
 * proceed-button label. Validation errors block proceeding: ErrorsChanged re-queries the proceed
 * command, whose CanProceed requires no errors on top of the base conditions.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  public class CreateReportActivityViewModel : CreateRecordBaseActivityViewModel {
    public CreateReportActivityViewModel(CreateReportActivity activity) : base(activity) {
      if(activity == null) throw new ArgumentNullException("activity");
      _activity = activity;
      RegisterProperty<string>(activity.Settings, "NextServiceDate");
      RegisterProperty<string>(activity.Settings, "Type");
      RegisterProperty<string>(activity.Settings, "SerialNumber");
      RegisterProperty<string>(activity.Settings, "SwVersion");
      RegisterProperty<string>(activity.Settings, "Remarks");
      ErrorsChanged += CreateMcCertificateActivityViewModel_ErrorsChanged;
    }

    public string NextServiceDate { 
      get { return GetProperty<string>("NextServiceDate"); }
      set { 
        var nextServiceDate = value;
        // A null date from the picker is turned into an empty string before it is set.
        if(value == null) nextServiceDate = string.Empty;
        SetProperty("NextServiceDate", nextServiceDate);
        // The notification is raised explicitly after SetProperty; the view's PropertyChanged
        // handler responds by rechecking its combo box selection.
        RaisePropertyChanged("NextServiceDate");
      }
    }
    public string Type { 
      get { return GetProperty<string>("Type"); }
      set { SetProperty("Type", value); }
    }
    public string SerialNumber {
      get { return GetProperty<string>("SerialNumber"); }
      set { SetProperty("SerialNumber", value); }
    }
    public string SwVersion { 
      get { return GetProperty<string>("SwVersion"); }
      set { SetProperty("SwVersion", value); }
    }
    public string Remarks {
      get { return GetProperty<string>("Remarks"); }
      set { SetProperty("Remarks", value); }
    }

    public override Instruction Instruction { get {
      // After the report could not be created, the instruction shown is the
      // report-creation-failure message.
      if(_activity.State == CreateRecordState.CreatingFailed) return new Instruction(
        Properties.InMotionText.ReportCreationFailed, InstructionCharacter.HeavyExclamationMark);
      return base.Instruction;
    } }
    /// <summary>
    /// Created offers Finish, and CreatingFailed offers Suspend, matching the suspend record
    /// CreateReportActivity writes in that state; every other state shows Next.
    /// </summary>
    public override string ProceedLabel {
      get {
        switch(_activity.State) {
          case CreateRecordState.Created:
            return Text.Finish;
          case CreateRecordState.CreatingFailed:
            return Text.Suspend;
          default:
            return Text.Next;
        }
      }
    }

    public bool ShowServiceDates { get { return _activity.ShowServiceDates; } }

    protected override bool CanProceed() {
      return !HasErrors && base.CanProceed();
    }

    /// <summary>
    /// Raising CanExecuteChanged lets bound controls re-evaluate CanProceed as soon as the set of
    /// errors changes.
    /// </summary>
    private void CreateMcCertificateActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e) {
      ProceedCommand.RaiseCanExecuteChanged();
    }

    private readonly CreateReportActivity _activity;
  }

  /// <summary>
  /// Adds no behavior; it lets a PmCreateReportActivity, whose ShowServiceDates is false, be bound.
  /// </summary>
  public class PmCreateReportActivityViewModel : CreateReportActivityViewModel {
    public PmCreateReportActivityViewModel(PmCreateReportActivity activity) : base(activity) { }
  }
}
