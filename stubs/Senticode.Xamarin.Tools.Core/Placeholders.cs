// Stands in for the Senticode.Xamarin.Tools.Core library: namespaces the project imports without using any of their members.
namespace Senticode.Xamarin.Tools.Core.Abstractions.Services
{
    public abstract class AbstractionsServicesPlaceholder { }
}

namespace Senticode.Xamarin.Tools.Core.Exceptions
{
    public abstract class CoreExceptionsPlaceholder { }
}

namespace Senticode.Xamarin.Tools.Core.Factories
{
    public abstract class FactoriesPlaceholder { }
}
