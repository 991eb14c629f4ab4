/*
 * View model for one action button that pairs a command and its parameter with an image whose path
 * follows the active state. ImagePath resolves to the active-state path when IsActive is true and
 * to the disabled-state path otherwise. Changing IsActive, IsEnabled or either state path reruns
 * SetImagePath, which copies the matching path into ImagePath and raises PropertyChanged for it.
 */
using Senticode.Xamarin.Tools.MVVM;
using Senticode.Xamarin.Tools.MVVM.Abstractions;

namespace Simplex.Mobile.ViewModels.Abstractions
{
    public class ActionViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private System.Windows.Input.ICommand _command;
        private string _imagePath;
        private string _imagePathToActiveState;
        private string _imagePathToDisabledState;
        private bool _isActive;
        private bool _isEnabled;
        private object _parameter;

        /// <summary>
        /// Starts enabled and inactive, so the first read of ImagePath yields the disabled-state
        /// path.
        /// </summary>
        public ActionViewModel(string title)
        {
            Title = title;
            _isEnabled = true;
            _isActive = false;
        }

        /// <summary>
        /// Path to image in resources.
        /// </summary>
        public string ImagePath
        {
            // Filled on first read from the current state's path, without raising PropertyChanged,
            // so a binding that re-reads on the change does not read again and again.
            get
            {
                if (_imagePath == null)
                {
                    _imagePath = _isActive ? ImagePathToActiveState : ImagePathToDisabledState;
                }

                return _imagePath;
            }

            set
            {
                // Equal values return early, so no change notification is raised for them.
                if (value == _imagePath)
                {
                    return;
                }

                SetProperty(ref _imagePath, value);
            }
        }

        public object Parameter
        {
            get => _parameter;
            set => SetProperty(ref _parameter, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        public bool IsActive
        {
            get => _isActive;
            // Both branches store the value only when it differs, but SetImagePath runs on every
            // assignment, so even an unchanged value re-announces ImagePath.
            set
            {
                if (IsEnabled)
                {
                    if (value != _isActive)
                    {
                        SetProperty(ref _isActive, value);
                    }
                }
                else
                {
                    if (value != _isActive)
                    {
                        SetProperty(ref _isActive, value);
                    }
                }

                SetImagePath();
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;

            set
            {
                if (value == _isEnabled)
                {
                    return;
                }

                SetProperty(ref _isEnabled, value);

                // IsEnabled does not pick the path itself; it only makes the image be re-evaluated
                // against the current IsActive.
                SetImagePath();
            }
        }

        public string ImagePathToActiveState
        {
            get => _imagePathToActiveState;
            // SetImagePath is handed to SetProperty so that the shown image follows a changed
            // path.
            set => SetProperty(ref _imagePathToActiveState, value, SetImagePath);
        }

        public string ImagePathToDisabledState
        {
            get => _imagePathToDisabledState;
            set => SetProperty(ref _imagePathToDisabledState, value, SetImagePath);
        }

        /// <summary>
        /// When the path for the current state is null, ImagePath keeps its previous value, yet
        /// PropertyChanged for ImagePath is still raised.
        /// </summary>
        private void SetImagePath()
        {
            if (_isActive)
            {
                if (ImagePathToActiveState != null)
                {
                    ImagePath = ImagePathToActiveState;
                }

                OnPropertyChanged(nameof(ImagePath));
            }
            else
            {
                if (ImagePathToDisabledState != null)
                {
                    ImagePath = ImagePathToDisabledState;
                }
                OnPropertyChanged(nameof(ImagePath));
            }
        }
    }
}
