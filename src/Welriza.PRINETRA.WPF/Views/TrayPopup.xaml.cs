/*
 * Notification window for one monitor. It sits at the bottom right of the primary screen and shows
 * the monitor name with the user name, a status icon and the first result's message. A click
 * anywhere except the close image brings the main window back and opens the monitor. If a detail
 * page is already active, it is reloaded in place through InitSteps. Otherwise a new detail page
 * is pushed onto the active page's navigation service.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.WPF.Views;

#endregion

namespace Welriza.PRINETRA.WPF.Views
{
    public partial class TrayPopup : Window
    {
        private Monitor monitor;

        public TrayPopup(Monitor monitor)
        {
            this.monitor = monitor;
            InitializeComponent();
            // For example, a 1920-wide screen with a 300-wide popup gives Left 1620. Using the
            // work-area height for Top keeps the popup above a bottom taskbar.
            Left = SystemParameters.PrimaryScreenWidth - this.Width;
            Top = SystemParameters.WorkArea.Height - this.Height;

            header.Text = monitor.name + " (" + UserAccount.Username + ")";
            headerImage.Source = new BitmapImage(new Uri(StringUtils.GetImagePath(monitor.monitorStatus, "32")));
            tb_Text.Text = monitor.results[0].message;
        }

        private void grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the close image is left to imgClose_MouseDown.
            if (e.OriginalSource is Image && ((Image)e.OriginalSource).Name == "imgClose")
            {
            }
            else
            {
                Application.Current.MainWindow.Visibility = Visibility.Visible;
                // Queued at Background priority, so the restore and activation run after the
                // current input handling and the visibility change.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() =>
                    {
                        // unminimize for popup navigation
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                        Application.Current.MainWindow.Activate();
                    }));
                // Closing does not end this handler, so navigation still happens afterwards.
                this.Close();
                if (App.ActivePage is MonitorDetailPage)
                {
                    ((MonitorDetailPage)App.ActivePage).InitSteps(monitor);
                }
                else
                {
                    // No navigation happens when the active page is not hosted in a frame.
                    if (NavigationService.GetNavigationService(App.ActivePage) != null)
                    {
                        var monitorDetailPage = new MonitorDetailPage(monitor);
                        NavigationService.GetNavigationService(App.ActivePage).Navigate(monitorDetailPage);
                    }
                }
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
