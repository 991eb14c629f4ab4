/*
 * Ends the app immediately by killing its own process, found through its process id.
 */
using Android.OS;
using Simplex.Xamarin.Tools.Abstractions.Interfaces;

namespace Xamarin.Tools.SharedServices
{
    public class AppLifeCycleService : IXamarinAppLifeCycleService
    {
        public void Exit()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
