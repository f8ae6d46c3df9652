/*
 * Holds the list of user monitors for binding, starting as an empty list. Only replacing the whole
 * list notifies bindings; adding to or removing from the List<T> raises no notification.
 */
using Welriza.PRINETRA.Entities.Models;
using System.Collections.Generic;

namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class UserMonitorsViewModel : BaseViewModel
    {
        #region Constructors

        public UserMonitorsViewModel()
        {
            UserMonitors = new List<UserMonitor>();
        }

        #endregion

        #region Fields

        List<UserMonitor> userMonitors; 

        #endregion

        #region Properties

        public List<UserMonitor> UserMonitors
        {
            get { return userMonitors; }
            set
            {
                userMonitors = value;
                OnPropertyChanged("UserMonitors");
            }
        }

        #endregion
    }
}
