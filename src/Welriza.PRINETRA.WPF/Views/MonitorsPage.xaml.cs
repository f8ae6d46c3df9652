/*
 * Lists monitors fetched through MonitorManager. It refreshes on load, on Refresh and on a
 * DispatcherTimer whose interval comes from the view model's PollingInterval. Each fetch stores
 * the unfiltered list in _monitors, and the search text filters that list into the view model.
 * Every fetch after the first opens a topmost TrayPopup for each monitor in an alert state. The
 * first fetch instead loads measurement history on a worker thread, computes each monitor's status
 * and sets its image through the dispatcher. Hovering over a row for one second opens a popup with
 * that monitor's steps and their summed response time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Threading;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.WPF.ViewModels;
using Welriza.PRINETRA.WPF.UserControls;

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for MonitorsPage.xaml
    /// </summary>
    public partial class MonitorsPage : Page
    {

        #region Fields

        /// <summary>
        /// This list holds the popups opened by the last CheckStatus; they are closed and the list
        /// is replaced on each later fetch.
        /// </summary>
        public List<TrayPopup> OpenPopups = new List<TrayPopup>();

        /// <summary>
        /// Holds the last unfiltered fetch result, or null when the last fetch gave no data.
        /// </summary>
        List<Monitor> _monitors;
        DispatcherTimer timer;
        /// <summary>
        /// Gives a one-second hover delay; PopupTimer_Tick stops it, so it fires once per start.
        /// </summary>
        DispatcherTimer popupTimer;
        /// <summary>
        /// Holds the row most recently entered, which PopupTimer_Tick reads when the delay ends.
        /// </summary>
        ListViewItem currentMonitorMouseOver;
        /// <summary>
        /// Stays true until the first fetch that returns data; while true, CheckStatus shows no
        /// alerts, and clearing it triggers the single history load.
        /// </summary>
        bool firstTimeFetch = true;

        MonitorDetailPage monitorDetailPage;
        UserMonitorsPage userMonitorPage;
        List<UserMonitor> userMonitors;

        #endregion

        #region Constructor 

        public MonitorsPage()
        {
            InitializeComponent();

            popupTimer = new DispatcherTimer();
            popupTimer.Interval = TimeSpan.FromMilliseconds(1000);
            popupTimer.Tick += PopupTimer_Tick;

            var viewModel = new MonitorViewModel();
            DataContext = viewModel;

            // The window takes 84% of the primary screen's height and starts 8% down, leaving
            // equal margins; on a 1080-pixel screen that is a height of 907.2 and a top of 86.4.
            Application.Current.MainWindow.Height = (SystemParameters.PrimaryScreenHeight * 0.84);
            Application.Current.MainWindow.Top = (SystemParameters.PrimaryScreenHeight * 0.08);

            // UpdateMonitors is started without being awaited, so the constructor returns while
            // the first fetch is still running.
            UpdateMonitorsAndResetTimer();
            InitUserMonitors();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on a thread-pool thread. For each monitor it fetches up to HistoryValuesLimit
        /// measurements, rebuilds its dictionary and id queue, and recomputes its status. The
        /// indexer below throws if a monitor id has no entry in MonitorAndResultHistoryDictionary.
        /// </summary>
        void GetMonitorHistoryMeasurements(List<Monitor> monitors)
        {

            foreach (var monitor in monitors)
            {
                var measurements = MonitorManager.GetMeasurements(monitor.id, MonitorManager.HistoryValuesLimit).Data;

                var monitorAndResultHistory = MonitorManager.MonitorAndResultHistoryDictionary[monitor.id];
                monitorAndResultHistory.Measurements = new Dictionary<int, Measurement>(measurements.Count);
                monitorAndResultHistory.MeasurementsIds = new Queue<int>();

                // The loop walks backwards, so the queue's front holds the list's last element.
                // Dictionary.Add throws if two measurements share an Id.
                for (var i = measurements.Count - 1; i >= 0; i--)
                {
                    monitorAndResultHistory.Measurements.Add(measurements[i].Id, measurements[i]);
                    monitorAndResultHistory.MeasurementsIds.Enqueue(measurements[i].Id);
                }

                monitorAndResultHistory.Monitor.monitorStatus = MonitorManager.GetStatus(monitorAndResultHistory);

                // The image has to be set on the UI thread, so it is marshalled there. The monitor
                // and the image path become the delegate's two arguments, and Invoke blocks this
                // loop until the UI thread has run it.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        new Action<Monitor, string>(UISetImagePath),
                                        monitor,
                                        new object[] { StringUtils.GetImagePath(monitorAndResultHistory.Monitor.monitorStatus, "16") }
                                        );
            }
        }

        void UISetImagePath(Monitor monitor, string imagePath)
        {
            monitor.SetImagePath(imagePath);
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            UpdateMonitors();
        }

        /// <summary>
        /// The old timer is stopped and a new one is created, so a changed PollingInterval takes
        /// effect and no two timers tick at once. The fetch itself is not awaited.
        /// </summary>
        public void UpdateMonitorsAndResetTimer()
        {
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }

            UpdateMonitors();

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds((DataContext as MonitorViewModel).PollingInterval);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// The loader shows only while the fetch is awaited. A null result or null data switches to
        /// the no-result label and leaves the view model's list unchanged.
        /// </summary>
        public async Task UpdateMonitors()
        {
            loader.Visibility = Visibility.Visible;

            var result = await MonitorManager.GetMonitorsAsync();
            _monitors = result?.Data;

            loader.Visibility = Visibility.Collapsed;

            if (_monitors == null)
            {
                listView.Visibility = Visibility.Collapsed;
                label_NoResult.Visibility = Visibility.Visible;
                return;
            }

            (DataContext as MonitorViewModel).LastUpdate = "Senast uppdaterad: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // CheckStatus receives the unfiltered list, so alerts appear even for monitors hidden
            // by the search.
            CheckStatus(_monitors);
            listView.Visibility = Visibility.Visible;
            label_NoResult.Visibility = Visibility.Collapsed;

            FilterMonitorsAndUpdateUI();

            // The list taken for history is the view model's filtered one, so a search typed
            // before the first fetch limits history loading to the matching monitors.
            if (firstTimeFetch)
            {
                firstTimeFetch = false;
                var monitors = (DataContext as MonitorViewModel).Monitors;
                await Task.Run(() =>
                {
                    GetMonitorHistoryMeasurements(monitors);
                });
            }
        }

        private void FilterMonitorsAndUpdateUI()
        {
            // With an empty or whitespace-only search, the full list is shown; before a fetch has
            // given a list, an empty one.
            List<Monitor> filteredMonitors = _monitors ?? new List<Monitor>();

            if (!string.IsNullOrWhiteSpace(textBox_search.Text))
            {
                // The match is a case-insensitive substring: "web" matches "Webshop".
                filteredMonitors = filteredMonitors.Where(x => x.name.IndexOf(textBox_search.Text, StringComparison.InvariantCultureIgnoreCase) >= 0).ToList();
            }

            (DataContext as MonitorViewModel).Monitors = filteredMonitors;
        }

        /// <summary>
        /// A click on the list with no selected item does nothing; otherwise a new detail page is
        /// created and pushed each time.
        /// </summary>
        void listView_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var listView = sender as ListView;
            var monitor = listView.SelectedItem as Monitor;

            if (monitor != null)
            {
                monitorDetailPage = new MonitorDetailPage(monitor);
                NavigationService.Navigate(monitorDetailPage);
            }
        }

        void Refresh_Click(object sender, RoutedEventArgs e)
        {
            UpdateMonitorsAndResetTimer();
        }

        /// <summary>
        /// Each call closes the previous popups before opening a fresh set, so a monitor that is
        /// still failing gets one popup per fetch rather than an accumulating pile.
        /// </summary>
        void CheckStatus(List<Monitor> monitorsResult)
        {
            if (firstTimeFetch)
            {
                return;
            }

            foreach (var popup in OpenPopups)
            {
                popup.Close();
            }

            OpenPopups = new List<TrayPopup>();

            // FailedChecking, OutOfDate and Poor all raise an alert; any other status does not.
            var monitorsWithErrorStatus = monitorsResult.Where(m => m.monitorStatus == MonitorStatus.FailedChecking
                                                       || m.monitorStatus == MonitorStatus.OutOfDate
                                                       || m.monitorStatus == MonitorStatus.Poor);

            // Each alerting monitor gets its own topmost window, so several can be open at once.
            foreach (var monitor in monitorsWithErrorStatus)
            {
                var popup = new TrayPopup(monitor);
                OpenPopups.Add(popup);
                popup.Topmost = true;
                popup.Show();
            }
        }

        /// <summary>
        /// Entering a row only records it and starts the delay; the popup opens in PopupTimer_Tick.
        /// </summary>
        void ListViewItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var listViewItem = (ListViewItem)sender;
            currentMonitorMouseOver = listViewItem;
            popupTimer.Start();
        }

        /// <summary>
        /// When the delay ends, the popup opens with a loader and cleared fields before the step
        /// fetch is awaited.
        /// </summary>
        async void PopupTimer_Tick(object sender, EventArgs e)
        {
            popupTimer.Stop();

            var listViewItem = currentMonitorMouseOver;

            // If the mouse has left the row by the time the delay ends, no popup opens.
            if (currentMonitorMouseOver.IsMouseOver)
            {
                Popup_Loader.Visibility = Visibility.Visible;
                Popup_ListViewSteps.ItemsSource = null;
                Popup_MonitorInfo_Total.Text = "";
                Popup_MonitorInfo_ResultCreated.Text = "";

                Popup_MonitorInfo.PlacementTarget = listViewItem;
                Popup_MonitorInfo.IsOpen = true;

                var monitor = (Monitor)listViewItem.DataContext;
                // Only the first entry in results is used; GetMonitors drops monitors without one.
                var result = await StepManager.GetStepsAsync(monitor.results[0].id, null);
                // When the fetch gives no steps, the popup stays empty.
                if (result.Data == null)
                {
                    Popup_Loader.Visibility = Visibility.Collapsed;
                    return;
                }

                int sum = 0;
                foreach (var step in result.Data)
                {
                    // A response time of -1 marks a missing value and is left out of the sum; for
                    // times 120, -1 and 80 the rows read "(120)", "(Svarstid saknas)" and "(80)",
                    // and the total reads "Total (200)".
                    if (step.responseTime == -1)
                    {
                        step.responseTimeStr = "(Svarstid saknas)";
                    }
                    else
                    {
                        step.responseTimeStr = String.Format("({0})", step.responseTime);
                        sum += step.responseTime;
                    }
                }

                Popup_ListViewSteps.ItemsSource = result.Data;

                Popup_MonitorInfo_Total.Text = String.Format("Total ({0})", sum);               
                Popup_MonitorInfo_ResultCreated.Text = "Mätresultat skapat: " + monitor.results[0].completed;

                Popup_Loader.Visibility = Visibility.Collapsed;
            }
        }

        void ListViewItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            popupTimer.Stop();
            Popup_MonitorInfo.IsOpen = false;
        }

        /// <summary>
        /// Runs synchronously in the constructor. A null or empty list hides the button with
        /// Hidden, which keeps its layout space.
        /// </summary>
        void InitUserMonitors()
        {
            userMonitors = MonitorManager.GetUserMonitors().Data;
            UserMonitorsButton.Visibility = userMonitors?.Count > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Passes the list cached at construction; it is not fetched again here.
        /// </summary>
        void UserMonitorsButton_Click(object sender, RoutedEventArgs e)
        {
            userMonitorPage = new UserMonitorsPage(userMonitors);
            NavigationService.Navigate(userMonitorPage);
        }

        /// <summary>
        /// The filter is reapplied on every key release, using the last fetched list.
        /// </summary>
        private void textBox_search_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            FilterMonitorsAndUpdateUI();
        }


        private void EnableSearch_Click(object sender, RoutedEventArgs e)
        {
            grid_Search.Visibility = Visibility.Visible;
            textBox_search.Focus();
        }

        /// <summary>
        /// Clearing the text and refiltering restores the full list. MoveFocus moves focus out of
        /// the now collapsed search box.
        /// </summary>
        private void DisableSearch_Click(object sender, RoutedEventArgs e)
        {
            grid_Search.Visibility = Visibility.Collapsed;
            textBox_search.Text = "";
            textBox_search.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
            FilterMonitorsAndUpdateUI();
        }

        #endregion
    }
}
