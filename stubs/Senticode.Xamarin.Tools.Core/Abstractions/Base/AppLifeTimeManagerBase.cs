// Stands in for the Senticode.Xamarin.Tools.Core library: the app's life time (start, sleep, resume), its settings,
// its state machine and the strategies that move that state.
using Senticode.Base.Services;
using Senticode.Xamarin.Tools.Core.Abstractions.StateMachine;
using Senticode.Xamarin.Tools.Core.Interfaces.Base.StateMachine;
using Unity;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.Core.Abstractions.Base
{
    public enum AppLifeTimeState
    {
        Start,
        Resume,
        Stop
    }

    public abstract class AppLifeTimeManagerBase<TSettings, TCommands, TState> : ServiceBase
        where TSettings : AppSettingsBase
        where TState : class, new()
    {
        /// <summary>
        /// Registers the one settings object and the one app state machine, and makes sure the app commands exist.
        /// </summary>
        protected AppLifeTimeManagerBase(IUnityContainer container)
        {
            Container = container;
            AppSettings = container.Resolve<TSettings>();
            container.RegisterInstance(AppSettings);
            container.Resolve<TCommands>();
            AppSateMachine = new AppStateMachine<TState>(new TState());
            container.RegisterInstance(AppSateMachine);
        }

        protected IUnityContainer Container { get; }

        public TSettings AppSettings { get; }

        public IStateMachine<TState, IStateTransformer<TState>> AppSateMachine { get; }

        public AppStrategyCollection<TState> Strategies { get; } = new AppStrategyCollection<TState>();

        protected Application CurrentApplication => Application.Current;

        protected abstract void OnExecute(AppLifeTimeState state);

        /// <summary>The application's OnStart, OnSleep and OnResume call these; an app asleep may be ended, so sleep stops it.</summary>
        public void OnStart() => OnExecute(AppLifeTimeState.Start);

        public void OnSleep() => OnExecute(AppLifeTimeState.Stop);

        public void OnResume() => OnExecute(AppLifeTimeState.Resume);
    }
}
