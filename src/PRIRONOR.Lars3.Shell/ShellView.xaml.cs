using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// The main window. It shows the view of the current activity (the class named like its view
    /// model without "Model"), the views of the running tools (found the same way; a tool without a
    /// view model is its view's data context) and answers the view model's interaction requests
    /// with dialogs.
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as ShellViewModel;
            if (viewModel == null)
                return;

            viewModel.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == nameof(ShellViewModel.CurrentActivityViewModel))
                    ShowActivity(viewModel.CurrentActivityViewModel);
            };
            // Jobs start and stop tools too, not always on the window's thread.
            viewModel.RunningTools.CollectionChanged += (s, a) => Dispatcher.Invoke(() => ShowTools(viewModel.RunningTools));
            viewModel.NotificationRequest.Raised += AnswerNotification;
            viewModel.CancelConfirmationRequest.Raised += AnswerNotification;
            viewModel.UserInteractionRequest.Raised += AnswerNotification;
            viewModel.SettingsRequest.Raised += AnswerNotification;
            viewModel.ConnectionRequest.Raised += AnswerConnectionRequest;
            viewModel.IdentificationRequest.Raised += AnswerIdentificationRequest;
            Closing += viewModel.OnWindowClosing;
        }

        private void ShowActivity(IViewModel viewModel)
        {
            ActivityHost.Content = viewModel == null ? null : CreateView(viewModel, viewModel.Name);
        }

        private void ShowTools(IEnumerable<ITool> tools)
        {
            ToolHost.Children.Clear();
            foreach (var tool in tools)
                ToolHost.Children.Add(CreateView(tool, tool.DisplayName));
        }

        /// <summary>
        /// The view of a view model (its class, or a base class, named without "Model") or of a
        /// tool (its class named with "View" appended), bound to it; else its name.
        /// </summary>
        private static FrameworkElement CreateView(object viewModel, string name)
        {
            for (var type = viewModel.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == null)
                    continue;

                var viewName = type.FullName.EndsWith("ViewModel") ? type.FullName.Substring(0, type.FullName.Length - "Model".Length) : type.FullName + "View";
                var viewType = type.Assembly.GetType(viewName);
                if (viewType != null && typeof(FrameworkElement).IsAssignableFrom(viewType))
                {
                    var view = (FrameworkElement)Activator.CreateInstance(viewType);
                    view.DataContext = viewModel;
                    return view;
                }
            }
            return new TextBlock { Text = name };
        }

        /// <summary>
        /// A confirmation (other than a Notify one) is asked as yes or no; when accepted its
        /// AcceptTask runs.
        /// </summary>
        private async void AnswerNotification(object sender, InteractionRequestedEventArgs e)
        {
            var confirmation = e.Context as Confirmation;
            var asks = e.Context is IConfirmation && (confirmation == null || confirmation.Mode != Confirmation.ConfirmationMode.Notify);
            var result = MessageBox.Show(this, e.Context.Content?.ToString() ?? "", e.Context.Title ?? "", asks ? MessageBoxButton.YesNo : MessageBoxButton.OK);

            var answer = e.Context as IConfirmation;
            if (answer != null)
                answer.Confirmed = !asks || result == MessageBoxResult.Yes;

            if (confirmation != null && confirmation.Confirmed && confirmation.AcceptTask != null)
            {
                try
                {
                    await confirmation.AcceptTask(confirmation);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(this, exception.Message);
                }
            }
            e.Callback();
        }

        /// <summary>
        /// On OK the device is reconnected while a modal window waits, so the request is answered
        /// before Raise returns.
        /// </summary>
        private void AnswerConnectionRequest(object sender, InteractionRequestedEventArgs e)
        {
            var viewModel = (ConnectionRequestViewModel)e.Context;
            if (MessageBox.Show(this, viewModel.Content?.ToString() ?? "", viewModel.Title ?? "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var dialog = new Window
                {
                    Owner = this,
                    Title = viewModel.Title,
                    Content = new TextBlock { Text = viewModel.Content?.ToString(), Margin = new Thickness(16) },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                dialog.Loaded += async (s, a) =>
                {
                    try
                    {
                        await viewModel.ReconnectAsync(CancellationToken.None);
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(dialog, exception.Message);
                    }
                    dialog.Close();
                };
                dialog.ShowDialog();
            }
            e.Callback();
        }

        private void AnswerIdentificationRequest(object sender, InteractionRequestedEventArgs e)
        {
            var viewModel = (IdentificationRequestViewModel)e.Context;
            var list = new ListBox
            {
                ItemsSource = viewModel.Devices.Select(d => d.ModelName + "  " + d.SerialNumber + "  " + d.DsmCustomer?.Id + " " + d.DsmCustomer?.Name).ToList(),
                MinHeight = 120,
                MinWidth = 320
            };
            var ok = new Button { Content = "OK", IsDefault = true, Padding = new Thickness(12, 4, 12, 4), Margin = new Thickness(0, 8, 0, 0) };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = viewModel.Content?.ToString(), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(list);
            panel.Children.Add(ok);
            var dialog = new Window
            {
                Owner = this,
                Title = viewModel.Title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            ok.Click += (s, a) => dialog.DialogResult = list.SelectedIndex >= 0;

            viewModel.Confirmed = dialog.ShowDialog() == true;
            if (viewModel.Confirmed)
                viewModel.SelectedDevice = viewModel.Devices[list.SelectedIndex];
            e.Callback();
        }
    }
}
