/*
 * Defines the kinds of module the program knows, each linked through a DataAnnotations Display
 * attribute to a label in the CommonBaseClassesText resource class. Members have no explicit
 * numbers, so each value is its position in the list.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  /// <summary>
  /// Module kinds. SensorCable and None carry no Display attribute, so code that reads display
  /// names has to handle them without one.
  /// </summary>
  public enum ModuleType
  {
    /// <summary>
    /// Being first, None is 0, which is also what an unassigned ModuleType field holds.
    /// </summary>
    None,
    /// <summary>
    /// With ResourceType set, DisplayAttribute.GetName reads the static property named by Name on
    /// that resource class, so nameof keeps the key matched to the generated property.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.EvaTitle))]
    Eva,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DDriveTitle))]
    DDrive,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.BuretteTitle))]
    Burette,
    /// <summary>
    /// Unlike its neighbours, this label key has no Title suffix.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.ReferenceBurette))]
    ReferenceBurette,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DSensTitle))]
    DSens,
    /// <summary>
    /// Has no display label, unlike the module types around it.
    /// </summary>
    SensorCable,
    /// <summary>
    /// Positional numbering puts DPump at 7, after SensorCable at 6, so adding or reordering any
    /// member above it changes the value of every later member.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DPumpTitle))]
    DPump,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.SolventManagerTitle))]
    SolventManager,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.TerminalTitle))]
    Terminal,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.NineFocusTitle))]
    NineFocus,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.AmmPhRedoxIonTitle))]
    AmmPhRedoxIon,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.AmmCondTitle))]
    AmmCond,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.SbDesPhRedoxTitle))]
    SbDesPhRedox,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.SbDesCondTitle))]
    SbDesCond,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DoSensorDesTitle))]
    DoSensorDes,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.EasyMixTitle))]
    EasyMix,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.DmmTitle))]
    Dmm,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.PressureSensorTitle))]
    PressureSensor,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.GeneratorElectrodeTitle))]
    GeneratorElectrode,
    /// <summary>
    /// As the last member, GeneratorInterface is 20 by position; C# allows the trailing comma after
    /// it.
    /// </summary>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.GeneratorInterfaceTitle))]
    GeneratorInterface,
  }
}
