// Stand-in for Android.Runtime (Xamarin.Android's runtime glue): the unhandled-exception raiser of the UI thread,
// the Java object interface, the enum marker attribute and the resource id updater.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) => Exception = e;
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised for an exception that escapes work on the UI thread.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise(RaiseThrowableEventArgs e) => UnhandledExceptionRaiser?.Invoke(null, e);
    }

    public static class ResourceIdManager
    {
        /// <summary>Ids are compiled in as constants here: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
