/*
 * Lists the UserMonitor entries given to the constructor through a bound view model. Releasing the
 * mouse over the list opens the selected entry's Url with Process.Start, and Back returns to the
 * previous page.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.WPF.ViewModels;

#endregion

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for UserMonitorsPage.xaml
    /// </summary>
    public partial class UserMonitorsPage : Page
    {
        private List<UserMonitor> _userMonitors;

        public UserMonitorsPage(List<UserMonitor> userMonitors)
        {
            InitializeComponent();

            _userMonitors = userMonitors;
            UserMonitorsViewModel data = new UserMonitorsViewModel() {UserMonitors = _userMonitors};
            DataContext = data;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }


        private void UserMonitorsListView_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var userMonitor = ((ListView) sender).SelectedItem as UserMonitor;
            // A mouse-up with nothing selected, such as on empty list space, does nothing.
            if (userMonitor == null)
            {
                return;
            }
            // The selection stays after this, so a later mouse-up over the list opens the same Url
            // again.
            Process.Start(userMonitor.Url);
        }
    }
}
