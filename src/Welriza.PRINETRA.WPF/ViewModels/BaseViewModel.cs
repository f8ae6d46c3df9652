/*
 * Raises PropertyChanged with a property name so WPF bindings refresh; subclasses call
 * OnPropertyChanged from their setters.
 */
using System.ComponentModel;

namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
