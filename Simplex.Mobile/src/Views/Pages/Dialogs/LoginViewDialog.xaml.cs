/*
 * Code-behind for a login dialog whose handlers act only when the binding context is a
 * LoginDialogViewModel and do nothing otherwise. Completing an entry runs the view model's login
 * command with the view model as its parameter, and any text change clears its failure flag.
 */
using System.CodeDom.Compiler;
using Senticode.Xamarin.Tools.Core.MarkupExtensions;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Strings;
using Simplex.Mobile.Resources;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views.Pages.SimpPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Style = Xamarin.Forms.Style;
using Expression = System.Linq.Expressions.Expression;

namespace Simplex.Mobile.Views.Pages.Dialogs {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LoginViewDialog : ViewBase {

		public LoginViewDialog () {
			this.InitializeComponent ();
		}

		private void OnCompleted (object sender, System.EventArgs e) {
			if (!(this.BindingContext is LoginDialogViewModel vm)) {
				return;
			}

			// Whitespace-only values count as empty, so a password of three spaces, for example,
			// submits nothing.
			if (string.IsNullOrWhiteSpace (vm.Login) || string.IsNullOrWhiteSpace (vm.Password)) {
				return;
			}

			vm.AppCommands.LoginCommand.Execute (vm);
		}

		private void OnTextChanged (object sender, Xamarin.Forms.TextChangedEventArgs e) {
			if (!(this.BindingContext is LoginDialogViewModel vm)) {
				return;
			}

			vm.LoginFailed = false;
		}
	}
}
