/*
 * Binds two development switches, remote access and the cloud bar, straight to the stored
 * preferences with no local fields. Each get reads the preference; each set that changes the value
 * writes it, saves and raises PropertyChanged.
 */
using System.ComponentModel;
using ViSTATION.Preference;

namespace ViSTATION.ViewModels
{
    public class ToggleViewModel : INotifyPropertyChanged
    {
        public bool RemoteAccess
        {
            get => Preferences.development.GetEnableRemoteAccess();
            set
            {
                // Setting the current value does nothing, so no save or notification happens.
                if (RemoteAccess != value)
                {
                    Preferences.development.SetEnableRemoteAccess(value);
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
                    Preferences.development.SetShowUseCloudBar(value);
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
