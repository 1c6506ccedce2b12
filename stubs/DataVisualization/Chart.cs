// Stand-in for the WPF Toolkit chart (System.Windows.Controls.DataVisualization.Toolkit), which no
// registry here serves. It only holds the series that MyWaveform.xaml declares and the members
// MyWaveform sets; it draws no chart.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Holds its series as XAML content.
    /// </summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        public Collection<LineSeries> Series { get; } = new Collection<LineSeries>();
    }

    /// <summary>
    /// One line of points; the paths name the point members for the Y and X values.
    /// </summary>
    public class LineSeries : FrameworkElement
    {
        public IEnumerable ItemsSource { get; set; }

        public string DependentValuePath { get; set; }

        public string IndependentValuePath { get; set; }
    }
}
