using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
  /// <summary>
  /// Shared answer options and cleaning tasks of the module cleaning checklists.
  /// </summary>
  public abstract class CleaningBaseList
  {
    /// <summary>
    /// The cleaning tasks of each module, by the name of its list type.
    /// </summary>
    private static readonly Dictionary<string, string[]> ItemKeys = new Dictionary<string, string[]>
    {
      { "BuretteCleaningList", new[] { "Aquarius:CleanBuretteParts", "Aquarius:CleanAndGreasePiston", "Aquarius:CleanTubes" } },
      { "DDriveCleaningList", new[] { "Aquarius:CleanHousingFeetAndBurette", "Aquarius:CleanPistonRod", "Aquarius:CleanBuretteParkingStation" } },
      { "DPumpCleaningList", new[] { "Aquarius:CleanTubes", "Aquarius:CleanBottleAdapters" } },
      { "DSensCleaningList", new[] { "Aquarius:CleanSensorHead", "Aquarius:CleanSensorGlassShaft", "Aquarius:CleanCable" } },
      { "MainDeviceCleaningList", new[] { "Aquarius:CleanHousingCoversFeetAndArm", "Aquarius:CleanTerminal", "Aquarius:CleanExternalPowerSupply" } },
      { "GeneratorElectrodeCleaningList", new[] { "Aquarius:CleanTheGeneratorElectrodeGlass", "Aquarius:CleanAnodeCathodeDiaphragm", "Aquarius:CleanKarlFischerCell" } }
    };

    /// <summary>
    /// Gets the checklist of the module: one group holding the items of the list type, each with
    /// its own answer options. A list type without items gives an empty group.
    /// </summary>
    public IEnumerable<IChecklistItems> ChecklistList
    {
      get
      {
        string[] keys;
        if (!ItemKeys.TryGetValue(GetType().Name, out keys))
        {
          keys = new string[0];
        }
        var items = new List<IChecklistItem>();
        for (var i = 0; i < keys.Length; i++)
        {
          items.Add(new ChecklistItem(((char)('A' + i)) + ")", "", keys[i], CreateOptions()));
        }
        return new IChecklistItems[]
        {
          new ChecklistItems { TitleNameKey = "Aquarius:Instrument", ShowTitle = false, Checklist = items, Options = CreateOptions() }
        };
      }
    }

    protected static IChecklistItemOption[] CreateOptions()
    {
      // Only two answers are offered: done maps to Ok, and not applicable maps to NA.
      IChecklistItemOption[] options = {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultDone",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable
                }
              };
      return options;
    }
  }
}
