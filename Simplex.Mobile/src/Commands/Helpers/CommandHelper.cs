/*
 * Checks whether the device has internet access, counting constrained internet as connected. If it
 * has none, it shows a localized connection-error alert and returns false once that alert is
 * dismissed.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Strings;
using Unity;
using Xamarin.Essentials;

namespace Simplex.Mobile.Commands.Helpers
{
    internal static class CommandHelper
    {
        public static async Task<bool> AssertInternetConnection()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet ||
                Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet)
            {
                return true;
            }

            // The alert is awaited, so the caller continues only after the user closes it.
            await ServiceLocator.Container.Resolve<IUserDialogs>().AlertAsync(
                ResourceKeys.ErrorConnectionMessage.L(), ResourceKeys.CheckingNetworkMessage.L(),
                ResourceKeys.Ok.L());

            return false;
        }
    }
}
