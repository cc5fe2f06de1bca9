using System.ComponentModel;

namespace QuariRex
{
    /// <summary>Base of bindable rows (StartingTimesControl's Starttime): OnPropertyChanged("") refreshes all.</summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing happens without subscribers. An empty name tells WPF bindings that every
        /// property changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
