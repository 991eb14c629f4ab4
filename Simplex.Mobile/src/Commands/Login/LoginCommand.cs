/*
 * Logs in with the credentials from a LoginDialogViewModel through a new HubService, using the
 * configured web service address. On success it stores the returned token and token type in the
 * authentication settings and closes the dialog. A false result or any exception sets LoginFailed
 * on the view model instead.
 */
using System;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;

namespace Simplex.Mobile.Commands.Login
{
    public class LoginCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public LoginCommand(IUnityContainer container)
        {
            _container = container;

            _container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // If the parameter is not a LoginDialogViewModel, vm is null and the resulting
                // exception is swallowed; any other failure (e.g. a field left empty) shows as a
                // failed login.
                var vm = parameter as LoginDialogViewModel;
                // Cleared first, so a failure from an earlier attempt does not stay set while this
                // one runs.
                vm.LoginFailed = false;

                var settings = _container.Resolve<IWebClientAuthenticationSettings>();

                // A new HubService is made for each attempt, and the using block disposes it when
                // the attempt ends.
                using (var hubService = new HubService())
                {
                    // Surrounding spaces are trimmed from both login and password before they are
                    // sent.
                    var result = await hubService.LoginAsync(settings.WebServiceAddressString,
                        vm.Login.Trim(), vm.Password.Trim());

                    if (result)
                    {
                        // The token and token type are read while the service is still inside the
                        // using block, before it is disposed.
                        settings.Token = hubService.AccessToken;
                        settings.TokenType = hubService.TokenType;

                        vm.AppCommands.CloseDialogCommand.Execute(null);
                    }
                    else
                    {
                        vm.LoginFailed = true;
                    }
                }
            }
            catch (Exception e)
            {
                if (parameter is LoginDialogViewModel vm)
                    vm.LoginFailed = true;
            }
            finally
            {
                Enable();
            }
        }
    }
}
