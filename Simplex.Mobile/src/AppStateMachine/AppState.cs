using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Xamarin.Essentials;

namespace Simplex.Mobile.AppStateMachine
{
    /// <summary>
    /// State of the running app, changed only through the app state machine: its life time state
    /// and the device's network access and first connection profile.
    /// </summary>
    public class AppState
    {
        public AppLifeTimeState AppLifeTimeState { get; set; }

        public NetworkAccess NetworkAccess { get; set; }

        public ConnectionProfile NetworkProfile { get; set; }
    }
}
