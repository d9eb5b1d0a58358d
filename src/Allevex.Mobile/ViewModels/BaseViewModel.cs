using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Allevex.Mobile.Config;

namespace Allevex.Mobile.ViewModels
{
    /// <summary>
    /// Base of the Shell view models: property change notification and the values every screen shows.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _title;
        private bool _isLoading;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string AppName => ConfigContainer.Instance.AppName;

        public bool IsLoading
        {
            get => _isLoading;
            // Set by the view models only: a list's pull (IsRefreshing, two-way) must not set it.
            protected set => SetProperty(ref _isLoading, value);
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
