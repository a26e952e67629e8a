/*
 * Adds the module a checklist belongs to, on top of the base single checklist and property change
 * notification.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist
{
  public interface ISingleModuleChecklist : ISingleBaseChecklist, INotifyPropertyChanged
  {
    IModuleData ModuleData { get; }
  }
}
