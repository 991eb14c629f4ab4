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
    /// connectivity, and mirrors the access level into AppSettings.
    /// </summary>
    internal class InternetConnectionStrategy : AppStrategy<AppState>
    {
        private readonly AppSettings _appSettings;

        public InternetConnectionStrategy(IUnityContainer container, AppSettings appSettings,
            IStateMachine<AppState, IStateTransformer<AppState>> stateMachine) :
            base(new StateTransformer<AppState>(x => Transform(stateMachine.State)), stateMachine)
        {
            _appSettings = appSettings;

            container.RegisterInstance(this);
        }

        private void ConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // AppSettings.NetworkAccess is updated only after DoNext returns.
            StateMachine.DoNext(Transformer);
            _appSettings.NetworkAccess = e.NetworkAccess;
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
