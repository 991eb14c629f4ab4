// Stands in for the Senticode.Xamarin.Tools.Core library: the app state machine, its transformers and strategies.
using System;
using System.Collections.Generic;
using System.Linq;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Senticode.Xamarin.Tools.Core.Interfaces.Base.StateMachine;

namespace Senticode.Xamarin.Tools.Core.Abstractions.StateMachine
{
    public class StateTransformer<TState> : IStateTransformer<TState>
    {
        private readonly Action<TState> _transform;

        public StateTransformer(Action<TState> transform)
        {
            _transform = transform;
        }

        public void Transform(TState state) => _transform(state);
    }

    /// <summary>Holds one state object; transformers change it in place, one at a time.</summary>
    public class AppStateMachine<TState> : IStateMachine<TState, IStateTransformer<TState>>
    {
        public AppStateMachine(TState state)
        {
            State = state;
        }

        public TState State { get; }

        public void DoNext(IStateTransformer<TState> transformer)
        {
            lock (this)
            {
                transformer.Transform(State);
            }
        }
    }

    /// <summary>A service that moves the app state on by its transformer when what it watches changes.</summary>
    public abstract class AppStrategy<TState> : ServiceBase
    {
        protected AppStrategy(IStateTransformer<TState> transformer, IStateMachine<TState, IStateTransformer<TState>> stateMachine)
        {
            Transformer = transformer;
            StateMachine = stateMachine;
        }

        public IStateTransformer<TState> Transformer { get; }

        public IStateMachine<TState, IStateTransformer<TState>> StateMachine { get; }
    }

    public class AppStrategyCollection<TState> : List<AppStrategy<TState>>
    {
        public IResult Initialize() => Aggregate(this.Select(strategy => strategy.Initialize()).ToList());

        public IResult Release() => Aggregate(this.Select(strategy => strategy.Release()).ToList());

        private static IResult Aggregate(List<IResult> results)
        {
            var exceptions = results.Where(result => !result.IsSuccessful).Select(result => result.Exception).ToList();
            return exceptions.Count switch
            {
                0 => new Result(),
                1 => new Result(exceptions[0]),
                _ => new Result(new AggregateException(exceptions))
            };
        }
    }
}
