/*
 * Holds the monitor list that MonitorsPage binds to, along with last-update text, a logged-in
 * label and the polling interval. Monitors starts as an empty list. Its setter also signals
 * ShowNoResult, which is computed from the list on each read.
 */
using Welriza.PRINETRA.Entities.Models;
using System.Collections.Generic;
using System.Windows;

namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class MonitorViewModel : BaseViewModel
    {
        #region Constructors

        public MonitorViewModel()
        {
            Monitors = new List<Monitor>();
        }

        #endregion

        #region Fields
        List<Monitor> monitors;
        string lastUpdate;
        /// <summary>
        /// MonitorsPage passes this value to TimeSpan.FromSeconds, so the default 300 means a fetch
        /// every five minutes. The setter raises no notification.
        /// </summary>
        int pollingInterval = 300;
        #endregion

        #region Methods

        /// <summary>
        /// Computed from monitors when read; setting Monitors raises a notification for this
        /// property too.
        /// </summary>
        public Visibility ShowNoResult
        {
            get
            {
                // A list with any items hides the no-result label; an empty list shows it.
                if (monitors.Count > 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion

        #region Properties

        public string LastUpdate
        {
            get { return lastUpdate; }
            set
            {
                lastUpdate = value;
                OnPropertyChanged("LastUpdate");
            }
        }

        public string LoggedInAs
        {
            // The username is read on every get, but nothing notifies bindings when it changes.
            get { return "Inloggad som: " + UserAccount.Username; }
        }

        public int PollingInterval
        {
            get { return pollingInterval; }
            set { pollingInterval = value; }
        }

        public List<Monitor> Monitors
        {
            get { return monitors; }
            set
            {
                monitors = value;
                OnPropertyChanged("Monitors");
                OnPropertyChanged("ShowNoResult");
            }
        } 

        #endregion
    }
}
