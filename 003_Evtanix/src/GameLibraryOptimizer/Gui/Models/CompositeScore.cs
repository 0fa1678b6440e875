using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// A score whose Value is the sum of its components' values, kept up to date as they change.
    /// </summary>
    public class CompositeScore : IScore, INotifyPropertyChanged
    {
        /// <summary>
        /// Listeners see a Value change only when the sum actually changes; a component change that
        /// leaves the total equal raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<IScore> Components { get; } = new ObservableCollection<IScore>();

        public double Value { get => _value; private set { if (_value == value) return; _value = value; OnPropertyChanged(nameof(Value)); } }
        private double _value;

        public CompositeScore()
        {
            Components.CollectionChanged += OnComponentsChanged;
        }

        private void OnComponentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems or NewItems is null when the action carries no items on that side, so null
            // is treated as an empty list.
            foreach (IScore component in e.OldItems ?? new IScore[0])
                component.PropertyChanged -= OnComponentPropertyChanged;
            foreach (IScore component in e.NewItems ?? new IScore[0])
                component.PropertyChanged += OnComponentPropertyChanged;
            Update();
        }

        private void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of a component's Value triggers a new sum; other property changes of a
            // component are ignored.
            if (e.PropertyName == nameof(IScore.Value))
                Update();
        }

        private void Update()
        {
            // With no components the sum is 0.
            Value = Components.Sum(x => x.Value);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
