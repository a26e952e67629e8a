using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Servicing;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data.Modules;
using PRIRONOR.Lars3.SerialCommunication.CommandHandler;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive
{
    /// <summary>
    /// Adds nothing to CleaningBaseList; its own interface lets the drive cleaning activity receive
    /// this list by type.
    /// </summary>
    public class DDriveCleaningList : CleaningBaseList, IDDriveCleaningList
    {
        
    }
}
