/*
 * Builds the Cleaning chapter of the single-module maintenance report in three ways. The first
 * lists a fixed set of cleaning activities. The second rebuilds the chapter from finished results,
 * adding an activity only when its string key is present and passing that result along. The third
 * asks the module manager which module types exist and adds the matching activities. Each call
 * builds a new chapter and appends items in the order drive, burette, sensor, pump, generator
 * electrode. The module-based method initializes the manager before it reads any module list.
 */
using System.Collections.Generic;
using System.Threading;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;

using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data {
  public class CleaningTestChapterFactory : AquariusBaseTestChapterFactory, ISingleModuleCleaningTestChapterFactory {
    /// <summary>
    /// Read only by CreateTestChapterFromDefinedModules; the other two builders work without it.
    /// </summary>
    private readonly IFunctionalTestDefinedModuleManager _moduleManager;

    public
    CleaningTestChapterFactory( IActivityFactory                      activityFactory,
                                IFunctionalTestDefinedModuleManager moduleManager )
      : base( activityFactory ) {
      _moduleManager = moduleManager;
    }

    /// <summary>
    /// Always appends the drive, burette, sensor and pump cleaning activities. The generator
    /// electrode activity is not in this list, so it appears only through the results-based or
    /// module-based builders.
    /// </summary>
    public override Chapter CreateTestChapter( TestChapterType testChapterType ) {
      var chapter = new AquariusMaintenanceChapter { Name = Text.Cleaning };
      chapter.AddItem( GetWorkflowItem( typeof( DDriveWorkflowCleaningActivity ),
                                        chapter,
                                        true ) );
      chapter.AddItem( GetWorkflowItem( typeof( BuretteWorkflowCleaningActivity ),
                                        chapter,
                                        true ) );
      chapter.AddItem( GetWorkflowItem( typeof( DSensWorkflowCleaningActivity ),
                                        chapter,
                                        true ) );
      chapter.AddItem( GetWorkflowItem( typeof( DPumpWorkflowCleaningActivity ),
                                        chapter,
                                        true ) );
      return chapter;
    }

    /// <summary>
    /// A key missing from finishedResults leaves its activity out, so an empty dictionary yields a
    /// named chapter with no items. Because the dictionary's key type is object, a key matches only
    /// when it equals one of these string literals.
    /// </summary>
    public override Chapter CreateTestChapter( Dictionary<object, ExecutorResult> finishedResults ) {
      var chapter = new AquariusMaintenanceChapter
                    {
                      IsFilteredList = false,
                      Name = Text.Cleaning
                    };


      // The single result variable is overwritten by each TryGetValue, so the value passed to each
      // item is the one for the key just matched.
      if ( finishedResults.TryGetValue( "DDriveCleaning",
                                        out var result ) ) {
        chapter.AddItem( GetWorkflowItem( typeof( DDriveWorkflowCleaningActivity ),
                                          chapter,
                                          true,
                                          result ) );
      }

      if ( finishedResults.TryGetValue( "BuretteCleaning",
                                        out result ) ) {
        chapter.AddItem( GetWorkflowItem( typeof( BuretteWorkflowCleaningActivity ),
                                          chapter,
                                          true,
                                          result ) );
      }

      if ( finishedResults.TryGetValue( "DSensCleaning",
                                        out result ) ) {
        chapter.AddItem( GetWorkflowItem( typeof( DSensWorkflowCleaningActivity ),
                                          chapter,
                                          true,
                                          result ) );
      }

      if ( finishedResults.TryGetValue( "DPumpCleaning",
                                        out result ) ) {
        chapter.AddItem( GetWorkflowItem( typeof( DPumpWorkflowCleaningActivity ),
                                          chapter,
                                          true,
                                          result ) );
      }

      // This key is the only way the generator electrode activity enters a results-based chapter.
      if ( finishedResults.TryGetValue( "GeneratorElectrodeCleaning",
                                        out result ) ) {
        chapter.AddItem( GetWorkflowItem( typeof( GeneratorElectrodeCleaningActivity ),
                                          chapter,
                                          true,
                                          result ) );
      }


      return chapter;
    }

    /// <summary>
    /// The same cancellation token is passed to initialization and to each lookup, and the five
    /// module types are queried one after another.
    /// </summary>
    public async System.Threading.Tasks.Task<Chapter> CreateTestChapterFromDefinedModules( CancellationToken cancellationToken ) {
      // Initialization is awaited first, so every lookup below runs after it has finished.
      await _moduleManager.Initialize( cancellationToken );

      var chapter = new AquariusMaintenanceChapter { Name = Text.Cleaning };

      // Records whether a drive was found, so the burette step can be skipped.
      var isDDriveSelected = false;

      if ( ( await _moduleManager.GetModuleNamesAndSerialNumbersAsync( ModuleType.DDrive,
                                                                       cancellationToken ) ).Any() ) {
        chapter.AddItem( GetWorkflowItem( typeof( DDriveWorkflowCleaningActivity ),
                                          chapter,
                                          true ) );
        isDDriveSelected = true;
      }

      // The burette activity is added only when burette modules exist and no drive was found. For
      // example, with both a drive and a burette present, only drive cleaning appears. The burette
      // lookup still runs, because it is awaited before the && test is evaluated.
      if ( ( await _moduleManager.GetModuleNamesAndSerialNumbersAsync( ModuleType.Burette,
                                                                       cancellationToken ) ).Any() && !isDDriveSelected ) {
        chapter.AddItem( GetWorkflowItem( typeof( BuretteWorkflowCleaningActivity ),
                                          chapter,
                                          true ) );
      }

      if ( ( await _moduleManager.GetModuleNamesAndSerialNumbersAsync( ModuleType.DSens,
                                                                       cancellationToken ) ).Any() ) {
        chapter.AddItem( GetWorkflowItem( typeof( DSensWorkflowCleaningActivity ),
                                          chapter,
                                          true ) );
      }

      if ( ( await _moduleManager.GetModuleNamesAndSerialNumbersAsync( ModuleType.DPump,
                                                                       cancellationToken ) ).Any() ) {
        chapter.AddItem( GetWorkflowItem( typeof( DPumpWorkflowCleaningActivity ),
                                          chapter,
                                          true ) );
      }

      if ( ( await _moduleManager.GetModuleNamesAndSerialNumbersAsync( ModuleType.GeneratorElectrode,
                                                                       cancellationToken ) ).Any() ) {
        chapter.AddItem( GetWorkflowItem( typeof( GeneratorElectrodeCleaningActivity ),
                                          chapter,
                                          true ) );
      }

      // If no module type reports an entry, the chapter is returned empty but still named.
      return chapter;
    }
  }
}
