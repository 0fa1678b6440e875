// Stand-in for LiveCharts 0.9 (the package "LiveCharts", which no registry here serves; the served
// LiveChartsCore 2 is another API). It holds only what GameLibBooster's view models call: the
// values of a chart series, an observable value that a view model keeps in step with a model
// property, and the chart point that the data-size formatters read. Nothing is drawn: the views
// show the values in plain WPF controls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LiveCharts
{
    /// <summary>The values of one series, observed by whatever shows them.</summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
        public ChartValues()
        {
        }

        public ChartValues(IEnumerable<T> values) : base(values)
        {
        }
    }

    /// <summary>A point of a series, as a formatter gets it: Y is the value.</summary>
    public class ChartPoint
    {
        public double Y { get; set; }
    }
}

namespace LiveCharts.Defaults
{
    /// <summary>A chart value that tells its observers when it changes.</summary>
    public class ObservableValue : INotifyPropertyChanged
    {
        private double _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}

namespace LiveCharts.Configurations
{
    /// <summary>
    /// The view models import this namespace (where LiveCharts keeps its series mappers) and call
    /// none of its members: it only has to exist.
    /// </summary>
    public static class Mappers
    {
    }
}
