/*
 * Holds one numeric score and raises PropertyChanged for Value only when an assignment actually
 * changes the stored number, so bound views skip redundant refreshes.
 */
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    public class Score : IScore, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public double Value { get => _value; set { if (_value == value) return; _value = value; OnPropertyChanged(nameof(Value)); } }
        private double _value;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
