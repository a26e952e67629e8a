using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// TemplateSelector is used to select the proper DataTemplate to display that data
    /// </summary>
    /// <seealso cref="System.Windows.Controls.DataTemplateSelector" />
    public class ChecklistTestTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Select the proper DataTemplate to display that data
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate" /> or null.The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;

            // Returns null when there is no item or the container is not a FrameworkElement.
            if (frameworkElement != null && item != null)
            {
                // Tested first, so a calibration item never falls through to the plain checklist
                // templates.
                if (item is ICalibrationChecklistTest calibration)
                {
                    if (!string.IsNullOrWhiteSpace(calibration.Name))
                    {
                        // FindResource throws if the key is not in scope. The cast gives null only
                        // for a resource that is not a DataTemplate.
                        return frameworkElement.FindResource(
                            "CalibrationChecklistTestDataTemplate") as DataTemplate;
                    }
                    
                    return frameworkElement.FindResource("SingleCalibrationChecklistTestDataTemplate") as DataTemplate;
                }

                if(item is IChecklistTest checklistTest && !string.IsNullOrWhiteSpace(checklistTest.Name))
                {
                    return frameworkElement.FindResource("SingleChecklistTestWithNameTemplate") as DataTemplate;
                }

                // Used for items that are not IChecklistTest and for tests with a blank name.
                return frameworkElement.FindResource("SingleChecklistTestWithoutNameTemplate") as DataTemplate;
            }

            return null;
        }
    }
}
