/*
 * A Xamarin.Forms view that wraps an editor, records its text when editing starts, and either
 * saves or restores that text. Focusing the editor starts an editing session and stores the
 * current text. Each text change then compares the editor against the stored text and updates the
 * color, the Changed property and the home view model's EditMode. CommitValue checks the
 * connection and the user's role before running the save command, and RevertValue puts the stored
 * text back. All of these share the _changedValue flag and the _initialValue text.
 */
using System;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.Core.MarkupExtensions;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditorWithButtons : ContentView
    {
        /// <summary>
        /// Two-way, so a bound view model can see that an edit is pending. It turns true while the
        /// text differs from the stored text, and commit or revert sets it back to false.
        /// </summary>
        public static readonly BindableProperty ChangedProperty = BindableProperty.Create(
            "Changed",
            typeof(bool),
            typeof(EditorWithButtons),
            false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(EditorWithButtons),
            null,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// True from the first focus until a commit or revert ends the session. While it is true, a
        /// later focus does not replace the stored text.
        /// </summary>
        private bool _changedValue;

        /// <summary>
        /// Starts empty, so a text change before any focus is compared against "" rather than null.
        /// </summary>
        private string _initialValue;

        /// <summary>
        /// Green marks text that differs from the stored text. Gray comes back when the text
        /// matches again, or after a commit or revert.
        /// </summary>
        private Color _zalveroGreen = Color.FromHex("009B5A");
        private Color _zalveroMainGray = Color.FromHex("535353");


        public EditorWithButtons()
        {
            _initialValue = string.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// Example: focusing on "abc" stores "abc", and typing "abd" turns the text green. Focusing
        /// again keeps "abc" as the stored text.
        /// </summary>
        private void VisualElement_OnFocused(object sender, FocusEventArgs e)
        {
            if (!_changedValue)
            {
                _changedValue = true;
                _initialValue = FieldEditor.Text;
            }
        }

        private async void ButtonOk_OnClicked(object sender, EventArgs e)
        {
            await CommitValue();
        }

        /// <summary>
        /// Returns false on a failed connection check or a rejected role, and true otherwise,
        /// including when nothing needed saving. Every return inside the branch clears the busy
        /// flag first.
        /// </summary>
        public async Task<bool> CommitValue()
        {
            var homeVm = ServiceLocator.Container.Resolve<HomeViewModel>();
            // Unchanged text, or a field not focused since its last commit or revert, skips the
            // connection, role and save steps but still resets the changed state below.
            if (_changedValue && _initialValue != FieldEditor.Text)
            {
                homeVm.SetIsBusy(true);

                if (!await ServiceLocator.Container.Resolve<SensorDataSourceScheduler>().CheckConnection())
                {
                    // Returns before the session is reset, so the edited text and the stored text
                    // stay for a retry.
                    var page = (MainPage) Application.Current.MainPage;
                    await page.ProcessNoConnection();
                    homeVm.SetIsBusy(false);
                    return false;
                }

                var authService = ServiceLocator.Container.Resolve<IAuthenticationService>();
                var role = await authService.GetCurrentRole();
                ServiceLocator.Container.Resolve<HomeViewModel>().CurrentUserRole = role;

                // A null or empty role logs the user out and becomes "", which the role check
                // below rejects.
                if (string.IsNullOrEmpty(role))
                {
                    role = string.Empty;
                    await authService.Logout();
                }

                // Only these three roles may save, compared case-insensitively. On rejection the
                // text goes back to the stored value, but _changedValue stays true.
                if (!string.Equals(role, "Editor", StringComparison.CurrentCultureIgnoreCase)
                    && !string.Equals(role, "Admin", StringComparison.CurrentCultureIgnoreCase)
                    && !string.Equals(role, "Organization admin", StringComparison.CurrentCultureIgnoreCase))
                {
                    var page = (MainPage)Application.Current.MainPage;
                    await page.UserNotAuthorizedOrDoesNotHaveRights();
                    FieldEditor.Text = _initialValue;
                    homeVm.SetIsBusy(false);
                    return false;
                }

                ServiceLocator.Container.Resolve<SaveSelectedSensorCommand>().Execute(string.Empty);
                // Moves the stored text to the committed value, so later edits are compared
                // against it.
                _initialValue = FieldEditor.Text;
                homeVm.SetIsBusy(false);
            }
            _changedValue = false;
            FieldEditor.TextColor = _zalveroMainGray;
            Changed = false;
            homeVm.EditMode = false;
            return true;
        }

        /// <summary>
        /// Setting the text here raises TextChanged while the flag is still true. That handler
        /// finds a match and turns the text gray.
        /// </summary>
        public void RevertValue()
        {
            if (!_changedValue)
            {
                return;
            }
            ServiceLocator.Container.Resolve<HomeViewModel>().EditMode = false;
            FieldEditor.Text = _initialValue;
            _changedValue = false;
            FieldEditor.TextColor = _zalveroMainGray;
            Changed = false;
        }

        /// <summary>
        /// Leaves _changedValue set, so the session and its stored text continue.
        /// </summary>
        private void ButtonCancel_OnClicked(object sender, EventArgs e)
        {
            FieldEditor.Text = _initialValue;
            Buttons.IsVisible = false;
        }
        public bool Changed
        {
            get => (bool)GetValue(ChangedProperty);
            set => SetValue(ChangedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void FieldEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = ServiceLocator.Container.Resolve<HomeViewModel>();

            // The match check below runs second, so text that equals the stored value always ends
            // up gray with Changed false.
            if (_changedValue)
            {
                FieldEditor.TextColor = _zalveroGreen;
                vm.EditMode = Changed = true;
            }
            if (_initialValue == FieldEditor.Text)
            {
                FieldEditor.TextColor = _zalveroMainGray;
                vm.EditMode = Changed = false;
            }
        }
    }
}
