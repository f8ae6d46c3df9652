/*
 * Hosts the navigation frame and tray icon, and handles its own caption buttons by binding the
 * system close, maximize, minimize and restore commands. Close shuts the whole application down.
 * Minimizing while the frame's Source is null takes the window off the taskbar, and StateChanged
 * then hides it. Double-clicking the tray icon shows, restores and activates it again. The menu
 * handlers hand off to the app: update refreshes the monitors page if one exists, logout calls
 * App.LogOut, and exit shuts down.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;

#endregion

namespace Welriza.PRINETRA.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Add custom window command bindings
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            // Maximize and restore share OnCanResizeWindow, so both are disabled unless ResizeMode
            // allows resizing.
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow,
                OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow,
                OnCanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow,
                OnCanResizeWindow));
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanResize and CanResizeWithGrip enable the command; NoResize and CanMinimize disable
            // it.
            e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every mode except NoResize allows minimizing. For example, CanMinimize passes here
            // but fails the resize check.
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }

        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            // Ends the application, not only this window.
            Application.Current.Shutdown();
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
            // With no Source the window leaves the taskbar. mainWindow_StateChanged then hides it,
            // so the tray icon is the way back.
            if (MainFrame.Source == null)
            {
                ShowInTaskbar = false;
            }
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void mainWindow_StateChanged(object sender, EventArgs e)
        {
            // Both conditions must hold. A minimized window still shown in the taskbar stays
            // visible, and any other state makes the window visible again.
            if (WindowState == WindowState.Minimized && !ShowInTaskbar)
            {
                Visibility = Visibility.Hidden;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
        }

        private void mainWindow_Closed(object sender, System.EventArgs e)
        {
        }


        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Null until a MonitorsPage has been navigated to.
            if (App.MonitorsPage != null)
            {
                App.MonitorsPage.UpdateMonitorsAndResetTimer();
            }
        }


        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).LogOut();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Same effect as the close command.
            Application.Current.Shutdown();
        }

        private void MyNotifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Order: make the window visible, restore it to its normal state, then activate it to
            // bring it to the front.
            Application.Current.MainWindow.Visibility = Visibility.Visible;
            SystemCommands.RestoreWindow(Application.Current.MainWindow);
            Application.Current.MainWindow.Activate();
        }
    }
}
