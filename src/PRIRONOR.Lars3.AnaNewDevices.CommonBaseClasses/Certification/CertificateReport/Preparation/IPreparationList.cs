/*
 * Supplies the preparation checklist items as an enumerable sequence of checklist entries.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.Preparation
{
  public interface IPreparationList
  {
    IEnumerable<IChecklistItem> Checklist { get; }
  }
}
