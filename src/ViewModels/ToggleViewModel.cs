using System.ComponentModel;
using ViSTATION.Preference;

namespace ViSTATION.ViewModels
{
    public class ToggleViewModel : INotifyPropertyChanged
    {
        private bool _remoteAccess;
        private bool _cloudBar;
        public bool RemoteAccess
        {
            get => Preferences.development.GetEnableRemoteAccess();
            set
            {
                if (RemoteAccess != value)
                {
                    _remoteAccess = value;
                    Preferences.development.SetEnableRemoteAccess(_remoteAccess);
                    Preferences.Save();
                    OnPropertyChanged(nameof(RemoteAccess));
                }
            }
        }
        public bool CloudBar
        {
            get => Preferences.development.GetShowUseCloudBar();
            set
            {
                if (CloudBar != value)
                {
                    _cloudBar = value;
                    Preferences.development.SetShowUseCloudBar(_cloudBar);
                    Preferences.Save();
                    OnPropertyChanged(nameof(CloudBar));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
