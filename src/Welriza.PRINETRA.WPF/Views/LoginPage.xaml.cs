/*
 * Login page that binds a LoginViewModel and focuses the user name box. On click it authenticates
 * asynchronously, showing a loader in the meantime. On success it puts the trimmed user name into
 * the window title and tray tooltip and navigates to a new MonitorsPage. On failure it shows the
 * error label.
 */
using System;
using System.Windows;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.WPF.ViewModels;

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage
    {
        public LoginPage()
        {
            InitializeComponent();

            var data = new LoginViewModel();
            DataContext = data;
            // Hides the frame's back and forward controls on this page.
            ShowsNavigationUI = false;
            textBox_Username.Focus();
        }
        
        private async void button_Click(object sender, RoutedEventArgs e)
        {
            loader.Visibility = Visibility.Visible;
            // Clears any error left over from an earlier attempt.
            label_Error.Visibility = Visibility.Collapsed;

            // The untrimmed user name is sent for authentication, while the title uses the trimmed
            // form.
            if (await AuthenticationManager.AuthenticateAsync(textBox_Username.Text, textBox_Password.Password))
            {
                System.Windows.Application.Current.MainWindow.Title = "WelriZa PRINETRA - " + textBox_Username.Text.Trim();
                ((MainWindow)System.Windows.Application.Current.MainWindow).TaskbarIcon.ToolTipText = System.Windows.Application.Current.MainWindow.Title;
                this.NavigationService.Navigate(new MonitorsPage());
            }
            else
            {
                label_Error.Visibility = Visibility.Visible;
            }
            // Reached in both outcomes, so the loader is hidden again.
            loader.Visibility = Visibility.Collapsed;
        }
    }
}
