/*
 * Shows one monitor's details and its response-time history. InitSteps builds a new view model
 * from the steps of the monitor's first result, with name, status icon, completion text and,
 * optionally, the message. TrayPopup also calls InitSteps to switch monitors without navigating.
 * The chart reads _monitor, which is set only in the constructor, and is rebuilt on every size
 * change of the page.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.WPF.ViewModels;

#endregion

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for MonitorDetailPage.xaml
    /// </summary>
    public partial class MonitorDetailPage : Page
    {
        /// <summary>
        /// Used only by InitMeasurements; InitSteps works from its own parameter.
        /// </summary>
        private readonly Monitor _monitor;


        public MonitorDetailPage(Monitor monitor)
        {
            _monitor = monitor;
            InitializeComponent();
            InitSteps(monitor);
        }


        public void InitSteps(Monitor monitor)
        {
            DataContext = null;
            MonitorDetailViewModel monitorView = new MonitorDetailViewModel();
            // Steps are requested for the first result's id together with the monitor's unit
            // value, so results must have at least one entry.
            var response = StepManager.GetSteps(monitor.results[0].id, monitor.unitEntity.Value);
            if (response.IsSuccess)
            {
                monitorView.MonitorName = monitor.name;
                monitorView.ImagePath = StringUtils.GetImagePath(monitor.monitorStatus, "32");
                monitorView.AdditionalInfo = "Mätresultat skapat: " + monitor.results[0].completed;
                // The message is added only when the monitor has ShowMessage set.
                if (monitor.ShowMessage)
                {
                    monitorView.Message = monitor.results[0].message;
                }
                monitorView.StepResults = response.Data;
            }
            // Assigned even when the request fails, so the page then shows an empty model instead
            // of the previous monitor's data.
            DataContext = monitorView;
        }


        #region Button Commands
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the page that opened this one in the frame.
            NavigationService.GoBack();
        }
        #endregion

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change requests the measurements again and rebuilds the series.
            InitMeasurements();
        }


        /// <summary>
        /// Draws the monitor's response-time history; on failure the chart is left as it was.
        /// </summary>
        private void InitMeasurements()
        {
            var response = MonitorManager.GetMeasurements(_monitor.id);
            if (response.IsSuccess)
            {
                // The Y-axis label shows the monitor's unit.
                historyChartYAxisLabel.Text = _monitor.unitEntity.Value;
                // Cleared first so repeated resizes replace the series instead of adding more.
                historyChart.Series.Clear();
                // The paths are resolved by name on each item: Completed gives the X value and
                // ResponseTime gives the Y value.
                historyChart.Series.Add(new LineSeries
                {
                    ItemsSource = response.Data,
                    IndependentValuePath = "Completed",
                    DependentValuePath = "ResponseTime"
                });
            }
        }
    }
}
