using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.Counters.ResetCounters;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.Counters.SetCounters;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Data.Burette.SetVolume;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Data.ServiceProvider;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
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

            if (controlTemplate?.DataContext is ResetCountersBaseActivityViewModel)
                return element.FindResource("ResetCountersTemplate") as DataTemplate;

            if (controlTemplate?.DataContext is SetCountersBaseActivityViewModel ||
                controlTemplate?.DataContext is ModuleCountersBaseActivityViewModel)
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
