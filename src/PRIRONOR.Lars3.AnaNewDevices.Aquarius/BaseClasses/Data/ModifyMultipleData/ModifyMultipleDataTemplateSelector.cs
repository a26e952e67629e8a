using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    /// <summary>
    /// Selects template to show if you want to reset, set a counter/value, change serial number or change service provider data. 
    /// </summary>
    public class ModifyMultipleDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Picks the template from the templated parent's DataContext. The order matters because a
        /// more specific view model type must match before the fallback. Returns null without a
        /// container element, an item or a templated parent.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is FrameworkElement element) || item == null)
                return null;

            var controlTemplate = element.TemplatedParent as FrameworkElement;

            if (controlTemplate == null)
                return null;

            // Setting and resetting counters share one view model base (ModuleCountersBaseActivityViewModel);
            // no separate reset-only view model exists, so the "ResetCountersTemplate" is not selected here.
            if (controlTemplate?.DataContext is ModuleCountersBaseActivityViewModel)
                return element.FindResource("SetCountersTemplate") as DataTemplate;
       
            if (controlTemplate?.DataContext is ServiceProviderActivityViewModel)
                return element.FindResource("ServiceProviderTemplate") as DataTemplate;

            if (controlTemplate?.DataContext is SetVolumeActivityViewModel)
                return element.FindResource("SetVolumeTemplate") as DataTemplate;

            if (controlTemplate?.DataContext is ModuleSerialNumberBaseActivityViewModel)
                return element.FindResource("SetModuleSerialNumberTemplate") as DataTemplate;
            
            if (controlTemplate?.DataContext is ModifyModuleDataWorkflowBaseActivityViewModel)
                return element.FindResource("SinglePropertyWithDefaultValueDataTemplateTemplate") as DataTemplate;

            // Fallback for any other view model.
            return element.FindResource("ModifyPropertiesTemplate") as DataTemplate;
        }
    }
}
