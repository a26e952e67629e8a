/*
 * A WPF user control that exposes four parallel slots, each made of a text (ContentN), a command
 * (CtrlCommandN) and a visibility (VisibilityN), as dependency properties so a parent view can
 * bind or set them. The control adds no logic of its own: it only stores the values through the
 * dependency property system. The defaults are an empty string, no command and Visible, so a slot
 * that is never set has empty text, no command and stays visible.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Interaktionslogik für DeviceCtrl.xaml
    /// </summary>
    public partial class DeviceCtrl : UserControl
    {
        public DeviceCtrl()
        {
            // In the designer InitializeComponent is skipped, so the design surface gets an empty
            // control and none of its XAML-declared content is loaded.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            InitializeComponent();
        }

        /// <summary>
        /// The name passed to Register must equal the CLR wrapper's name, because XAML and bindings
        /// address the property by that name. The wrapper must only forward to GetValue and
        /// SetValue, since WPF bypasses it when values come from bindings or styles.
        /// </summary>
        public static readonly DependencyProperty Content1Property = DependencyProperty.Register(
            "Content1", typeof(string), typeof(DeviceCtrl), new PropertyMetadata(""));
        public string Content1
        {
            get { return (string)GetValue(Content1Property); }
            set { SetValue(Content1Property, value); }
        }
        /// <summary>
        /// Slots two to four repeat the Content1 pattern with their own registrations, so each slot
        /// can be set or bound independently.
        /// </summary>
        public static readonly DependencyProperty Content2Property = DependencyProperty.Register(
            "Content2", typeof(string), typeof(DeviceCtrl), new PropertyMetadata(""));

        public string Content2
        {
            get { return (string)GetValue(Content2Property); }
            set { SetValue(Content2Property, value); }
        }
        public static readonly DependencyProperty Content3Property = DependencyProperty.Register(
            "Content3", typeof(string), typeof(DeviceCtrl), new PropertyMetadata(""));

        public string Content3
        {
            get { return (string)GetValue(Content3Property); }
            set { SetValue(Content3Property, value); }
        }
        public static readonly DependencyProperty Content4Property = DependencyProperty.Register(
            "Content4", typeof(string), typeof(DeviceCtrl), new PropertyMetadata(""));

        public string Content4
        {
            get { return (string)GetValue(Content4Property); }
            set { SetValue(Content4Property, value); }
        }

        /// <summary>
        /// Typed as Prism's DelegateCommand rather than ICommand, so only a DelegateCommand can be
        /// assigned; the default is null.
        /// </summary>
        public static readonly DependencyProperty CtrlCommand1Property = DependencyProperty.Register(
            "CtrlCommand1", typeof(DelegateCommand), typeof(DeviceCtrl), new PropertyMetadata(default(DelegateCommand)));
        public DelegateCommand CtrlCommand1
        {
            get { return (DelegateCommand)GetValue(CtrlCommand1Property); }
            set { SetValue(CtrlCommand1Property, value); }
        }
        public static readonly DependencyProperty CtrlCommand2Property = DependencyProperty.Register(
            "CtrlCommand2", typeof(DelegateCommand), typeof(DeviceCtrl), new PropertyMetadata(default(DelegateCommand)));
        public DelegateCommand CtrlCommand2
        {
            get { return (DelegateCommand)GetValue(CtrlCommand2Property); }
            set { SetValue(CtrlCommand2Property, value); }
        }
        public static readonly DependencyProperty CtrlCommand3Property = DependencyProperty.Register(
            "CtrlCommand3", typeof(DelegateCommand), typeof(DeviceCtrl), new PropertyMetadata(default(DelegateCommand)));
        public DelegateCommand CtrlCommand3
        {
            get { return (DelegateCommand)GetValue(CtrlCommand3Property); }
            set { SetValue(CtrlCommand3Property, value); }
        }
        public static readonly DependencyProperty CtrlCommand4Property = DependencyProperty.Register(
            "CtrlCommand4", typeof(DelegateCommand), typeof(DeviceCtrl), new PropertyMetadata(default(DelegateCommand)));
        public DelegateCommand CtrlCommand4
        {
            get { return (DelegateCommand)GetValue(CtrlCommand4Property); }
            set { SetValue(CtrlCommand4Property, value); }

        }
        /// <summary>
        /// Visibility defaults to Visible, so a slot is hidden only when its VisibilityN is set
        /// explicitly, e.g. to Collapsed.
        /// </summary>
        public static readonly DependencyProperty Visibility1Property = DependencyProperty.Register(
            "Visibility1", typeof(Visibility), typeof(DeviceCtrl), new PropertyMetadata(Visibility.Visible));
        public Visibility Visibility1
        {
            get { return (Visibility)GetValue(Visibility1Property); }
            set { SetValue(Visibility1Property, value); }
        }
        public static readonly DependencyProperty Visibility2Property = DependencyProperty.Register(
            "Visibility2", typeof(Visibility), typeof(DeviceCtrl), new PropertyMetadata(Visibility.Visible));
        public Visibility Visibility2
        {
            get { return (Visibility)GetValue(Visibility2Property); }
            set { SetValue(Visibility2Property, value); }
        }
        public static readonly DependencyProperty Visibility3Property = DependencyProperty.Register(
            "Visibility3", typeof(Visibility), typeof(DeviceCtrl), new PropertyMetadata(Visibility.Visible));
        public Visibility Visibility3
        {
            get { return (Visibility)GetValue(Visibility3Property); }
            set { SetValue(Visibility3Property, value); }
        }

        public static readonly DependencyProperty Visibility4Property = DependencyProperty.Register(
            "Visibility4", typeof(Visibility), typeof(DeviceCtrl), new PropertyMetadata(Visibility.Visible));
        public Visibility Visibility4
        {
            get { return (Visibility)GetValue(Visibility4Property); }
            set { SetValue(Visibility4Property, value); }
        }
    }
}
