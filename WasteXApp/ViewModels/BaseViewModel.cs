/*
 * Base for view models: property setters go through SetProperty, which raises PropertyChanged with
 * the calling property's name only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// Property change notification and the state every list page binds (IsBusy, Title, HasError).
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        string _title;
        bool _hasError;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns whether the value changed; an equal value, e.g. setting IsBusy to true twice,
        /// leaves the field alone and raises nothing. CallerMemberName fills in the name, so a
        /// setter passes no string.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
