/*
 * Base class that raises PropertyChanged for view models. A null name, the default, tells WPF
 * bindings that every property changed.
 */
using System.ComponentModel;

namespace ViSTATION.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Empty hook for subclasses; the class does not implement IDisposable.
        /// </summary>
        protected virtual void Dispose()
        {
        }
    }
}
