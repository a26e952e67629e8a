using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist
{
    /// <summary>
    /// One section of a multiple checklist that belongs to one module; the section name shows the
    /// section title followed by the module's name and serial number.
    /// </summary>
    public class SingleModuleChecklist : SingleChecklist, ISingleModuleChecklist
    {
        /// <summary>
        /// Gets the module the section belongs to.
        /// </summary>
        public IModuleData ModuleData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleModuleChecklist"/> class.
        /// </summary>
        /// <param name="tableIdForReport">Id of the section's table in the report.</param>
        /// <param name="checklistItems">The items and their options.</param>
        /// <param name="moduleData">The module the section belongs to.</param>
        /// <param name="sectionNameKey">Translation key of the section title.</param>
        public SingleModuleChecklist(string tableIdForReport, IChecklistItems checklistItems, IModuleData moduleData, string sectionNameKey)
            : base(tableIdForReport, checklistItems, "", "", sectionNameKey, GetSectionName(sectionNameKey, moduleData), true)
        {
            ModuleData = moduleData;
        }

        private static string GetSectionName(string sectionNameKey, IModuleData moduleData)
        {
            var title = string.IsNullOrEmpty(sectionNameKey) ? string.Empty : LocalizationManager.Translate(sectionNameKey);
            var module = moduleData == null ? string.Empty : (moduleData.Name + " " + moduleData.SerialNumber).Trim();
            if (module.Length == 0) return title;
            return title.Length == 0 ? module : title + ": " + module;
        }
    }
}
