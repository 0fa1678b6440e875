using System;
using System.ComponentModel;
using LiveCharts;
using Caliburn.Micro;
using LiveCharts.Defaults;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class ObservableChartValue<T> : ObservableValue, IDisposable where T : INotifyPropertyChanged
    {
        T _object;
        string _propertyName;

        public ObservableChartValue(T Object, string PropertyName)
        {
            _object = Object;
            _propertyName = PropertyName;

            // The source's event now references this instance, so it lives as long as the source
            // until Dispose unsubscribes.
            _object.PropertyChanged += ObjectPropertyChanged;
            Value = Convert.ToDouble(_object.GetType().GetProperty(_propertyName).GetValue(_object, null));
        }

        void ObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A notification with a null or empty name, meaning all properties changed, does not
            // match, so Value is not refreshed then.
            if (e.PropertyName == _propertyName)
                Value = Convert.ToDouble(_object.GetType().GetProperty(_propertyName).GetValue(_object, null));
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _object.PropertyChanged -= ObjectPropertyChanged;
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
