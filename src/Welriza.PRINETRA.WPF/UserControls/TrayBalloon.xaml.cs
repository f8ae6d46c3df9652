/*
 * Shows the content of a tray balloon hosted by an H.NotifyIcon TaskbarIcon and sends clicks on it
 * to the matching monitor's detail page. The title, info text and image path come from three
 * string dependency properties. Hovering resets the icon's close timer until a closing signal
 * arrives; from then on, hovering no longer extends the balloon's life. Clicking the image or
 * either text block restores and activates the main window, closes the balloon, then looks up
 * monitorId in the monitor page's view model. The public fields mainWindow, monitorsPage and
 * monitorId must be set before such a click, because GotoMonitorDetails reads all three.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Welriza.PRINETRA.WPF.ViewModels;
using Welriza.PRINETRA.WPF.Views;

namespace Welriza.PRINETRA.WPF.UserControls
{
    /// <summary>
    /// Interaction logic for TrayBalloon.xaml
    /// </summary>
    public partial class TrayBalloon : UserControl
    {
        /// <summary>
        /// The default of "" means an unset property binds as an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register(
            "BalloonText", typeof(string), typeof(TrayBalloon), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty BalloonInfoTextProperty = DependencyProperty.Register(
            "BalloonInfoText", typeof(string), typeof(TrayBalloon), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
            "ImagePath", typeof(string), typeof(TrayBalloon), new FrameworkPropertyMetadata(""));

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        public string BalloonInfoText
        {
            get { return (string)GetValue(BalloonInfoTextProperty); }
            set { SetValue(BalloonInfoTextProperty, value); }
        }

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }


        /// <summary>
        /// Registering the closing handler here ties it to this balloon instance for as long as the
        /// control exists.
        /// </summary>
        public TrayBalloon()
        {
            InitializeComponent();

            //make sure to handle tray balloon close events  
            H.NotifyIcon.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        /// <summary>  
        /// reset the close state of the balloon!  
        /// </summary>  
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            //mark our attached popup to be closed  
            e.Handled = true;

            // No shown code clears this flag, so once any closing signal arrives, hovering stops
            // resetting the close timer.
            isClosing = true;
        }

        /// <summary>
        /// GetParentTaskbarIcon finds the TaskbarIcon that is hosting this balloon, so closing acts
        /// on the right icon.
        /// </summary>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            H.NotifyIcon.TaskbarIcon icon = H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(this);
            icon.CloseBalloon(); //hide popup when icon is clicked  
        }

        /// <summary>  
        /// Handles the MouseEnter event of the grid control.  
        /// </summary>  
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Once closing has started, the timer is left alone so the balloon can finish closing.
            if (isClosing) return;

            //icon work-around: resetting the tray balloon's lifetime  
            H.NotifyIcon.TaskbarIcon icon = H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(this);
            icon.ResetBalloonCloseTimer();
        }

        /// <summary>Handles the Completed event of the FadeOutStoryboard control.</summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            ((System.Windows.Controls.Primitives.Popup)Parent).IsOpen = false;
        }

        /// <summary>
        /// The image and both text blocks share the same click behaviour through
        /// GotoMonitorDetails.
        /// </summary>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GotoMonitorDetails();
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GotoMonitorDetails();
        }

        private void TextBlock_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            GotoMonitorDetails();
        }

        /// <summary>
        /// The main window is brought forward before the balloon closes, then the detail view is
        /// either reused or navigated to.
        /// </summary>
        private void GotoMonitorDetails()
        {
            // The minimized check reads the mainWindow field, while the restore acts on
            // Application.Current.MainWindow; the window is made visible before it is restored so
            // it appears on screen.
            if (mainWindow.WindowState == WindowState.Minimized)
            {
                Application.Current.MainWindow.Visibility = Visibility.Visible;
                System.Windows.SystemCommands.RestoreWindow(Application.Current.MainWindow);
            }

            // Activate runs whether or not the window was minimized, so an already open window
            // also comes to the front.
            Application.Current.MainWindow.Activate();

            H.NotifyIcon.TaskbarIcon icon = H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(this);
            icon.CloseBalloon(); //hide popup when icon is clicked 

            // The lookup searches the page's current Monitors list, which is the search-filtered
            // one, so a monitor hidden by the search gives null and nothing navigates.
            // SingleOrDefault throws if two monitors share the id.
            var monitor = (monitorsPage.DataContext as MonitorViewModel).Monitors.SingleOrDefault(i => i.id == monitorId);
            if (monitor != null)
            {
                // An active detail page is reused through InitSteps; otherwise a new page is
                // pushed, but only when the active page has a NavigationService.
                if (App.ActivePage is MonitorDetailPage)
                {
                    ((MonitorDetailPage)App.ActivePage).InitSteps(monitor);               
                }
                else if (System.Windows.Navigation.NavigationService.GetNavigationService(App.ActivePage) != null)
                {
                    var monitorDetailPage = new MonitorDetailPage(monitor);
                    System.Windows.Navigation.NavigationService.GetNavigationService(App.ActivePage).Navigate(monitorDetailPage);                    
                }                
            }
        }

        /// <summary>
        /// These fields are assigned by whoever creates the balloon: mainWindow for the minimized
        /// check, monitorsPage for the lookup, and monitorId as the id to match.
        /// </summary>
        public Window mainWindow;
        public MonitorsPage monitorsPage;

        public int monitorId;

        private bool isClosing;

    }
}
