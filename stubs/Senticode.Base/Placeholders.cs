// Stands in for the Senticode.Base library: namespaces the project imports without using any of their members.
namespace Senticode.Base.Contexts.Data
{
    public abstract class DataContextPlaceholder { }
}

namespace Senticode.Base.Exceptions
{
    public abstract class ExceptionsPlaceholder { }
}

namespace Senticode.Base.Providers
{
    public abstract class ProvidersPlaceholder { }
}

namespace Senticode.Base.Extensions
{
    public static class ExtensionsPlaceholder { }
}
