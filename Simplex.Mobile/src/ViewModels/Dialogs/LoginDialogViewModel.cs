/*
 * Holds the login form state: the credentials, a failure flag and whether the user is logged in.
 * LoggedOut is kept as the opposite of LoggedIn. It starts true because LoggedIn defaults to
 * false. Its setter is protected, so outside code changes it only through LoggedIn.
 */
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Attributes;

using Simplex.Mobile.ViewModels.Abstractions;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(Simplex.Mobile.Views.Pages.Dialogs.LoginViewDialog))]
    internal class LoginDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// True only when running on iOS.
        /// </summary>
        public bool IsIos => Device.RuntimePlatform == Device.iOS;

        public LoginDialogViewModel()
        {
            LoggedOut = !LoggedIn;
        }

        private bool _loggedIn;
        public bool LoggedIn
        {
            get => _loggedIn;
            set
            {
                SetProperty(ref _loggedIn, value);
                // Set after the new LoggedIn value is stored, so the two flags agree once the
                // setter returns.
                LoggedOut = !LoggedIn;
            }
        }

        private bool _loggedOut;
        public bool LoggedOut
        {
            get => _loggedOut;
            protected set => SetProperty(ref _loggedOut, value);
        }

        private string _login;
        public string Login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        private string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private bool _loginFailed;
        public bool LoginFailed
        {
            get => _loginFailed;
            set => SetProperty(ref _loginFailed, value);
        }
    }
}
