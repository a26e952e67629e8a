using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider
{
    /// <summary>
    /// Template selector for service provider template
    /// </summary>
    public class ServiceProviderDataTemplateSelector
        : DataTemplateSelector
    {
        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Resource lookup needs a FrameworkElement; any other container, or a null item, gets
            // no template.
            var frameworkElement = container as FrameworkElement;
            if (frameworkElement == null || item == null)
            {
                return null;
            }

            SingleStringDeviceProperty itemAsProperty = item as SingleStringDeviceProperty;
            if (itemAsProperty != null)
            {
                // The technician row is recognised by its name key, so this must match the key
                // used when the rows are built.
                if (itemAsProperty.PropertyNameKey == "Aquarius:ServiceTechnician")
                {
                    return frameworkElement.FindResource("ServiceTechnicianItemTemplate") as DataTemplate;
                }

                // Every other string property, including rows with an empty key, uses the provider
                // template.
                return frameworkElement.FindResource("ServiceProviderItemTemplate") as DataTemplate;
            }

            // Items that are not string device properties get no template and WPF falls back to
            // its default display.
            return null;
        }
    }
}
