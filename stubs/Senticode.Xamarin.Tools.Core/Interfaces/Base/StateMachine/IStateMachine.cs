// Stands in for the Senticode.Xamarin.Tools.Core library: a state object changed only by transformers, one after another.
namespace Senticode.Xamarin.Tools.Core.Interfaces.Base.StateMachine
{
    public interface IStateMachine<TState, TTransformer>
    {
        TState State { get; }

        void DoNext(TTransformer transformer);
    }

    public interface IStateTransformer<TState>
    {
        void Transform(TState state);
    }
}
