using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// Represents a test item. 
    /// </summary>
    public abstract class ChecklistTestBaseItem : ChecklistItemBase, IChecklistTestItem
    {
        private string _errorText;

        /// <summary>
        /// Gets the method name from AquariusConstants that matches the TestType
        /// </summary>
        public string MethodName => AquariusConstants.MethodName[TestType];

        /// <summary>
        /// Translated once in the constructor, so a later language switch does not change it.
        /// </summary>
        public string TestName { get; }

        /// <summary>
        /// Gets the test type.
        /// </summary>
        /// <value>
        /// The test type.
        /// </value>
        public AquariusTest TestType { get; }

        /// <summary>
        /// Gets if this test is required.
        /// </summary>
        public bool IsMandatory { get; }

        /// <summary>
        /// Module data
        /// </summary>
        public IModuleData ModuleData { get; }
        /// <summary>
        /// Result of checked options
        /// </summary>
        public ExecutorResult Result
        {
            get
            {
                // Falls back to the enum value 0 when no option is checked.
                ExecutorResult result = ExecutorResult.NotAvailable;
                // If several options are checked, only the first one counts.
                var checkedOption = Options.FirstOrDefault(x => x.IsChecked);

                if (checkedOption != null)
                {
                    result = checkedOption.RelatedResult;
                }

                return result;
            }
        }

        /// <summary>
        /// Error text
        /// </summary>
        public string ErrorText
        {
            get => _errorText;
            set
            {
                // Skips the notification when the text is unchanged.
                if (value != _errorText)
                {
                    _errorText = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ChecklistTestBaseItem(
            string identifier,
            AquariusTest testType,
            string index,
            IChecklistItemOption[] options,
            bool isEditable,
            bool isMandatory,
            IModuleData moduleData) :base(index, identifier,EnumToTranslatableKey.GetKey(testType), options, isEditable)
        {
            TestType = testType;
            // Uses the same translation key that is passed to the base constructor as the item's
            // name key.
            TestName = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(TestType));
            IsMandatory = isMandatory;
            // Must run after IsMandatory is set, because it picks the Mandatory or Optional label
            // from that flag.
            ResetErrorText();
            ModuleData = moduleData;
        }

        /// <summary>
        /// Test type, index and editability come from the given item. Options, the mandatory flag
        /// and module data come from the arguments.
        /// </summary>
        public ChecklistTestBaseItem(
               string identifier,
               IChecklistTestItem checklistTestItem,
               IChecklistItemOption[] options,
               bool isMandatory, IModuleData moduleData)
            : this(identifier, checklistTestItem.TestType, checklistTestItem.Index, options, checklistTestItem.IsEditable, isMandatory, moduleData)
        {
        }

        /// <summary>
        /// Given test result will be checked from the options
        /// </summary>
        /// <param name="result">Result to check</param>
        public void SetResult(ExecutorResult result)
        {
            // Checks every option whose result matches. Options with another result are not
            // touched here.
            foreach (IChecklistItemOption option in Options)
            {
                if (option.RelatedResult == result)
                {
                    option.IsChecked = true;
                }
            }
        }

        public void SetErrorText(string text)
        {
            ErrorText = text;
        }

        public void ResetTest()
        {
            // Checks the NoResult options and restores the Mandatory or Optional text.
            SetResult(ExecutorResult.NotAvailable);
            ResetErrorText();
        }

        private void ResetErrorText() => 
            ErrorText = IsMandatory ? AquariusText.Mandatory : AquariusText.Optional;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for all properties.
        /// </summary>
        protected void RaiseAllPropertiesChanged()
        {
            // A null property name tells WPF bindings that all properties have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }

    /// <summary>
    /// Represents a checklist test item without settings.
    /// </summary>
    public class ChecklistTestItem : ChecklistTestBaseItem
    {
        /// <summary>
        /// Create checklist test item
        /// </summary>
        /// <param name="identifier">Item identifier</param>
        /// <param name="testType">Test name</param>
        /// <param name="index">Item number</param>
        /// <param name="options">Item options</param>
        /// <param name="isEditable">Item is editable (default: not editable)</param>
        /// <param name="isMandatory">Is mandatory (default: mandatory)</param>
        /// <param name="moduleData">Module data</param>
        public ChecklistTestItem(
            string identifier,
            AquariusTest testType,
            string index,
            IChecklistItemOption[] options,
            bool isEditable = false,
            bool isMandatory = true,
            IModuleData moduleData = null)
            : base(identifier, testType, index, options, isEditable, isMandatory, moduleData)
        {
        }

        /// <summary>
        /// Create checklist test item
        /// </summary>
        /// <param name="identifier">item identifier</param>
        /// <param name="checklistTestItem">item</param>
        /// <param name="options">Item options</param>
        /// <param name="isMandatory">Is mandatory</param>
        /// <param name="moduleData">Module data</param>
        public ChecklistTestItem(
            string identifier,
            IChecklistTestItem checklistTestItem,
            IChecklistItemOption[] options,
            bool isMandatory,
            IModuleData moduleData)
            : base(identifier, checklistTestItem, options, isMandatory, moduleData)
        {
        }
    }
}
