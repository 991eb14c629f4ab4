using System.Linq;
using Senticode.Xamarin.Tools.Core.Abstractions.StateMachine;
using Senticode.Xamarin.Tools.Core.Factories;
using Senticode.Xamarin.Tools.Core.Interfaces.Base.StateMachine;
using Unity;
using Xamarin.Essentials;

namespace Simplex.Mobile.AppStateMachine.Strategies
{
    /// <summary>
    /// Keeps AppState's network access and first connection profile in step with device
    /// connectivity, mirrors the access level into AppSettings and runs the status check.
    /// </summary>
    internal class InternetConnectionStrategy : AppStrategy<AppState>
    {
        private readonly AppSettings _appSettings;
        private readonly IUnityContainer _container;

        public InternetConnectionStrategy(IUnityContainer container, AppSettings appSettings,
            IStateMachine<AppState, IStateTransformer<AppState>> stateMachine) :
            base(new StateTransformer<AppState>(x => Transform(stateMachine.State)), stateMachine)
        {
            _appSettings = appSettings;
            _container = container;

            container.RegisterInstance(this);
        }

        private void ConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // AppSettings.NetworkAccess is updated only after DoNext returns.
            StateMachine.DoNext(Transformer);
            _appSettings.NetworkAccess = e.NetworkAccess;
            // The status check alerts the user when the phone has no internet access.
            _container.Resolve<AppCommands>().GlobalStatusInfoCommand.Execute(null);
        }

        private static AppState Transform(AppState state)
        {
            state.NetworkAccess = Connectivity.NetworkAccess;
            // With no connection profiles, FirstOrDefault yields the enum default.
            state.NetworkProfile = Connectivity.ConnectionProfiles.FirstOrDefault();
            return state;
        }

        /// <summary>
        /// Connectivity changes are tracked only between Initialize and Release.
        /// </summary>
        public override Senticode.Base.Interfaces.IResult Initialize()
        {
            return base.Initialize(() =>
            {
                Connectivity.ConnectivityChanged += ConnectivityOnConnectivityChanged;
                // The network the app starts on is taken in as a first change.
                ConnectivityOnConnectivityChanged(this, new ConnectivityChangedEventArgs(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles));
            });
        }

        public override Senticode.Base.Interfaces.IResult Release()
        {
            return base.Release(() =>
            {
                Connectivity.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
            });
        }
    }
}
