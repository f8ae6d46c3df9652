/*
 * Modal dialog that edits a monitors page's polling interval. The constructor copies the interval
 * from the page's MonitorViewModel into its own SettingsViewModel. Save checks the value, writes
 * it back and restarts the page's update timer, while Close discards the edit.
 */
using System.Windows;
using Welriza.PRINETRA.WPF.ViewModels;

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private MonitorsPage monitorsPage;

        public SettingsWindow(MonitorsPage monitorsPage)
        {
            this.monitorsPage = monitorsPage;
            InitializeComponent();

            var data = new SettingsViewModel();
            DataContext = data;

            // The page's DataContext must be a MonitorViewModel, or this cast fails.
            data.PollingInterval = (((MonitorViewModel)monitorsPage.DataContext).PollingInterval);
        }

        private void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            // Values under 10 seconds, such as 5, show an error and keep the dialog open. A value
            // of exactly 10 is accepted.
            if ((((SettingsViewModel) DataContext).PollingInterval) < 10)
            {
                MessageBox.Show(this, "Uppdateringsintervallet måste vara minst 10 sekunder", "Fel!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Update and save new settings
            ((MonitorViewModel) monitorsPage.DataContext).PollingInterval = ((SettingsViewModel) DataContext).PollingInterval;
            // Restarting applies the new interval right away instead of after the old timer runs
            // out.
            monitorsPage.UpdateMonitorsAndResetTimer(); //Reset
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
