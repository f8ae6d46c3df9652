// Stand-in for the WPF Toolkit chart (System.Windows.Controls.DataVisualization.Toolkit), which no
// registry here serves. It holds what MonitorDetailPage gives it and draws nothing.
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    public class Chart : Control
    {
        public Collection<LinearAxis> Axes { get; } = new Collection<LinearAxis>();

        public Collection<LineSeries> Series { get; } = new Collection<LineSeries>();
    }

    public class LinearAxis : Control
    {
        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }
    }

    public class LineSeries : Control
    {
        public IEnumerable ItemsSource { get; set; }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }
    }
}
