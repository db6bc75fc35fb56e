/*
 * Gives view models one protected helper that raises INotifyPropertyChanged notifications.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PC8824.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Read once, so an unsubscribe between check and call cannot cause a null dereference.
            PropertyChangedEventHandler? handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
