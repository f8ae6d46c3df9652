/*
 * Holds the polling interval setting. Unlike MonitorViewModel.PollingInterval, its setter notifies
 * bindings.
 */
namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Fields

        int pollingInterval;

        #endregion

        #region Properties

        public int PollingInterval
        {
            get { return pollingInterval; }
            set
            {
                pollingInterval = value;
                OnPropertyChanged("PollingInterval");
            }
        }

        #endregion
    }
}
