using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// <see cref="IChecklistTestItem"/> with settings <see cref="IModuleTestSettings"/>
    /// </summary>
    /// <seealso cref="IChecklistTestItem" />
    public class ChecklistTestItemWithSettings : ChecklistTestBaseItem, IChecklistTestItemWithSettings
    {
        private readonly IModuleTestSettings _testSettings;

        /// <summary>
        /// Create checklist test item
        /// </summary>
        /// <param name="identifier">Item identifier</param>
        /// <param name="testType">Test name</param>
        /// <param name="index">Item number</param>
        /// <param name="options">Item options</param>
        /// <param name="isEditable">Item is editable</param>
        /// <param name="testSettings">Test Settings</param>
        /// <param name="isMandatory">Is mandatory</param>
        /// <param name="moduleData">Module data</param>
        public ChecklistTestItemWithSettings(
            string identifier,
            AquariusTest testType,
            string index,
            IChecklistItemOption[] options,
            bool isEditable,
            IModuleTestSettings testSettings,
            bool isMandatory,
            IModuleData moduleData)
            : base(
                  identifier,
                  testType,      
                index, 
                options, 
                isEditable, 
                isMandatory,
                moduleData)
        {
            // Stored as given. Both methods below delegate to it.
            _testSettings = testSettings;
        }

        /// <summary>
        /// Create checklist test item
        /// </summary>
        /// <param name="identifier">item identifier</param>
        /// <param name="checklistTestItem">item</param>
        /// <param name="options">Item options</param>
        /// <param name="isMandatory">Is mandatory</param>
        /// <param name="testSettings">Test Settings</param>
        /// <param name="moduleData">Module data</param>
        public ChecklistTestItemWithSettings(
                string identifier,
                IChecklistTestItem checklistTestItem,
                IChecklistItemOption[] options,
                IModuleTestSettings testSettings,
                bool isMandatory, IModuleData moduleData)
            : base(identifier, checklistTestItem, options,isMandatory, moduleData)
        {
            // Stored as given, the same as in the other constructor.
            _testSettings = testSettings;
        }

        /// <summary>
        /// Create files and give the full path list of config files
        /// </summary>
        /// <returns>Full path name list of files</returns>
        public List<string> GetConfigFileFullPathList()
        {
            // Nothing is cached here, so each call goes to the test settings again and returns the
            // paths they report.
            return _testSettings.CreateConfigFilesAndGetFileNames();
        }

        /// <summary>
        /// Test data
        /// </summary>
        /// <returns>test data</returns>
        public GenericRecord GetTestSettings()
        {
            // Delegates to the test settings, the same as GetConfigFileFullPathList.
            return _testSettings.GetTestSettings();
        }     
    }
}
