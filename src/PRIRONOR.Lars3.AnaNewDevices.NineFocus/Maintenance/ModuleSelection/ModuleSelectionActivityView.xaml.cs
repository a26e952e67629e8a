/*
 * Code-behind for a maintenance activity view that hands a button click to its view model's
 * CheckClick method.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection
{
    /// <summary>
    /// Interaction logic for ModuleSelectionActivityView.xaml
    /// </summary>
    public partial class ModuleSelectionActivityView : Style.Controls.ActivityView
    {
        public ModuleSelectionActivityView()
        {
            InitializeComponent();
        }


        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A DataContext of another type makes this cast throw and a null one makes the
                // next call throw; the empty catch swallows either, so the click does nothing.
                var model = (ModuleSelectionActivityViewModel)DataContext;
                model.CheckClick();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
