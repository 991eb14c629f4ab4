/*
 * Runs the shared internet check so the user is alerted when there is no connection. The true or
 * false result is not used, and any exception from the check is dropped.
 */
using System;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Commands.Helpers;
using Unity;

namespace Simplex.Mobile.Commands.LifeCircle
{
    public class GlobalStatusInfoCommand : CommandBase
    {
        public GlobalStatusInfoCommand(IUnityContainer container)
        {
            _container = container.RegisterInstance(this);
        }

        private readonly IUnityContainer _container;

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                await CommandHelper.AssertInternetConnection();
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                // Enable sits in finally, so the command is enabled again even when the check
                // throws.
                Enable();
            }
        }
    }
}
