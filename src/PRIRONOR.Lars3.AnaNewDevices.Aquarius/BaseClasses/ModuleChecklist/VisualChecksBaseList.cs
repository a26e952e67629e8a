/*
 * Builds the visual-check checklist of one Aquarius module from the runtime type name of the
 * derived list. Each derived class is matched to its row of check keys. ChecklistList turns that
 * row into lettered items inside a single group. CreateOptions supplies the five answer choices
 * and the result each one counts as.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
  /// <summary>
  /// Shared answer options and checks of the module visual-check checklists.
  /// </summary>
  public abstract class VisualChecksBaseList
  {
    /// <summary>
    /// The visual checks of each module, by the name of its list type.
    /// </summary>
    private static readonly Dictionary<string, string[]> ItemKeys = new Dictionary<string, string[]>
    {
      { "BuretteVisualChecksList", new[] { "Aquarius:GlassCylinderHasNoDamage", "Aquarius:PistonHasNoDamage", "Aquarius:ValueHeadHasNoDamage", "Aquarius:ORingsAndFlatSealsHaveNoDamage" } },
      { "DDriveVisualChecksList", new[] { "Aquarius:HousingIncludingGearHasNoDamage", "Aquarius:PistonRodHasNoDamage", "Aquarius:BuretteLockHasNoDamage", "Aquarius:BuretteParkingStationHasNoDamage" } },
      { "DPumpVisualChecksList", new[] { "Aquarius:SuctionAndDispensingTubesHaveNoDamage", "Aquarius:BottleAdaptersAreProperlySealed", "Aquarius:DryingTubeHasNoDamage" } },
      { "DSensVisualChecksList", new[] { "Aquarius:SensorHeadHasNoDamage", "Aquarius:GlassShaftHasNoDamage", "Aquarius:PinsHaveNoDamage" } },
      { "MainDeviceVisualChecksList", new[] { "Aquarius:HousingHasNoDamage", "Aquarius:TopCoverHasNoDamage", "Aquarius:TitrationArmHasNoDamage", "Aquarius:FeetHaveNoDamage", "Aquarius:SocketsOnBackHaveNoDamage" } },
      { "GeneratorElectrodeVisualChecksList", new[] { "Aquarius:GlassShaftHasNoDamage", "Aquarius:CenteringRingHasNoDamage", "Aquarius:ORingHasNoDamage", "Aquarius:FlatSealHasNoDamage" } }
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
        // The lookup uses the name of the concrete subclass, so a subclass must be named exactly
        // like its dictionary key; renaming one silently empties its checklist.
        if (!ItemKeys.TryGetValue(GetType().Name, out keys))
        {
          // An unknown type name gives an empty item list rather than an exception, so the group
          // is still returned.
          keys = new string[0];
        }
        var items = new List<IChecklistItem>();
        for (var i = 0; i < keys.Length; i++)
        {
          // Labels count up from 'A' by index: MainDeviceVisualChecksList has five keys, so its
          // items are labelled A) to E). Each item gets its own freshly built options array.
          items.Add(new ChecklistItem(((char)('A' + i)) + ")", "", keys[i], CreateOptions()));
        }
        // One group is always returned, with its title hidden, and it carries its own separate
        // options array.
        return new IChecklistItems[]
        {
          new ChecklistItems { TitleNameKey = "Aquarius:Instrument", ShowTitle = false, Checklist = items, Options = CreateOptions() }
        };
      }
    }

    /// <summary>
    /// Builds a new array on every call, so items and groups never share option objects.
    /// </summary>
    protected static IChecklistItemOption[] CreateOptions()
    {
      IChecklistItemOption[] options = {
                new ChecklistItemOption
                {
                    // Pass and Replaced both count as Passed, so replacing a part does not fail
                    // the check; Fail gives Failed, Need attention gives Attention and N/A gives
                    // NotAvailable.
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:Replaced",
                    RelatedResult = ExecutorResult.Passed
                },

                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultNeedAttention",
                    RelatedResult = ExecutorResult.Attention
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
