// Stands in for the Senticode.Base library: life-time contracts of services.
namespace Senticode.Base.Interfaces
{
    public interface IInitializable
    {
        IResult Initialize();
    }

    public interface IReleasable
    {
        IResult Release();
    }

    public interface IInitializationTrigger
    {
        bool IsInitialized { get; }

        bool IsInitializing { get; }

        bool IsReleasing { get; }
    }

    public interface IService : IInitializable, IReleasable, IInitializationTrigger
    {
    }
}
