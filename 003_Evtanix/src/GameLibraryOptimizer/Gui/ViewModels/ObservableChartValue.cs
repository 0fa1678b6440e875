/*
 * Mirrors one numeric property of a change-notifying source into a LiveCharts ObservableValue. The
 * constructor reads the property by reflection and subscribes, and each PropertyChanged for that
 * name reads it again as a double. Dispose detaches the handler, so the source's event no longer
 * keeps this value alive.
 */
using System;
using System.ComponentModel;
using LiveCharts;
using Caliburn.Micro;
using LiveCharts.Defaults;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class ObservableChartValue<T> : ObservableValue, IDisposable where T : INotifyPropertyChanged
    {
        T _source;
        string _propertyName;

        public ObservableChartValue(T Source, string PropertyName)
        {
            _source = Source;
            _propertyName = PropertyName;

            _source.PropertyChanged += SourcePropertyChanged;
            Value = Convert.ToDouble(_source.GetType().GetProperty(_propertyName).GetValue(_source, null));
        }

        void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _propertyName)
                Value = Convert.ToDouble(_source.GetType().GetProperty(_propertyName).GetValue(_source, null));
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _source.PropertyChanged -= SourcePropertyChanged;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
