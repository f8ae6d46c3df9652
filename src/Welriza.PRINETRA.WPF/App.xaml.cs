/*
 * Starts the application by creating and showing the main window, then reacts to each navigation
 * in its frame. Every navigation records the current page in the static ActivePage, shows or hides
 * the menu by page type, and keeps the last MonitorsPage in a static field that the settings
 * dialog, the main window and log-out read. Menu handlers open the settings and about dialogs
 * modally over the active window. Log-out closes the monitors page's open popups, ends the
 * session, resets the title and tray tooltip, and navigates back to the login page.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.WPF.Views;

namespace Welriza.PRINETRA.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept so LogOut can navigate the frame of the window created at startup.
        /// </summary>
        private MainWindow mainWindow = null;
        /// <summary>
        /// Set only when the menu raises Initialized; MainFrame_Navigated depends on that having
        /// happened before the first navigation.
        /// </summary>
        private Menu menu;

        /// <summary>
        /// The last MonitorsPage navigated to. It stays set while a detail page is shown, so
        /// settings, update and log-out can still reach it.
        /// </summary>
        public static MonitorsPage MonitorsPage;
        /// <summary>
        /// Read by LogOut and by tray popups to decide whether and where to navigate.
        /// </summary>
        public static Page ActivePage; 

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            mainWindow = new MainWindow();
            mainWindow.Show();
            // Hook onto the mainwindows events
            mainWindow.MainFrame.Navigated += MainFrame_Navigated;
        }

        /// <summary>
        /// Set the menu visbility according to the page object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Every navigated content is expected to be a Page; any other type fails this cast.
            ActivePage = (Page)e.Content;
            // Content of any other page type leaves the menu visibility as it was.
            if (e.Content is LoginPage)
            {
                menu.Visibility = Visibility.Hidden;
            }
            else if (e.Content is MonitorsPage)
            {
                menu.Visibility = Visibility.Visible;
                MonitorsPage = (MonitorsPage) e.Content;
            }
            else if (e.Content is MonitorDetailPage)
            {
                menu.Visibility = Visibility.Hidden;
            }
        }

        private void MenuItemSettings_Click(object sender, RoutedEventArgs e)
        {
            // The dialog reads and writes the polling interval through this page's view model, so
            // a monitors page must have been shown first. Owner is the currently active
            // application window.
            var settingsWindow = new SettingsWindow(MonitorsPage)
            {
                Owner = Window.GetWindow(System.Windows.Application.Current.Windows.OfType<System.Windows.Window>()
                    .SingleOrDefault(x => x.IsActive))
            };
            // Blocks until the dialog is closed.
            settingsWindow.ShowDialog();
        }

        private void MenuItemLogOut_Click(object sender, RoutedEventArgs e)
        {
            this.LogOut();
        }

        public void LogOut()
        {
            // Does nothing when the login page is already shown.
            if (!(App.ActivePage is LoginPage))
            {
                if (MonitorsPage != null)
                {
                    // Popups are closed before the session ends, so none stays on screen after
                    // log-out.
                    foreach (var trayPopup in MonitorsPage.OpenPopups)
                    {
                        trayPopup.Close();
                    }
                }
                AuthenticationManager.Logout();
                // The title and tray tooltip go back to fixed texts, undoing the user name added
                // at login.
                System.Windows.Application.Current.MainWindow.Title = "WelriZa PRINETRA";
                ((MainWindow)System.Windows.Application.Current.MainWindow).TaskbarIcon.ToolTipText = "Brightpath PRINETRA";
                // This navigation fires MainFrame_Navigated, which hides the menu and updates
                // ActivePage.
                mainWindow.MainFrame.Navigate(new LoginPage());
            }
        }

        private void MainMenuItem_Initialized(object sender, EventArgs e)
        {
        }

        private void MainMenu_Initialized(object sender, EventArgs e)
        {
            // The sender is the menu itself, kept for the visibility changes in
            // MainFrame_Navigated.
            menu = (Menu)sender;
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow()
            {
                Owner = Window.GetWindow(System.Windows.Application.Current.Windows.OfType<System.Windows.Window>()
                    .SingleOrDefault(x => x.IsActive))
            };
            aboutWindow.ShowDialog();
        }
    }
}
