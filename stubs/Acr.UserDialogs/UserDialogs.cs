// Stand-in for Acr.UserDialogs (UserDialogs, IUserDialogs): an alert is shown on the phone like any other
// (logged) and completes when the user presses its button.
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The alerts go to the phone, not to an activity's window.</summary>
        public static void Init(global::Android.App.Activity activity)
        {
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Task shown = Phone.ShowAlert(title, message, okText ?? "Ok");
            return cancelToken.HasValue ? shown.WaitAsync(cancelToken.Value) : shown;
        }
    }
}
