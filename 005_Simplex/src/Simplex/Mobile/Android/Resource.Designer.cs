#pragma warning disable 1591, 436

namespace Simplex.Mobile.Android
{
    /// <summary>
    /// An aggregation of all app resources.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

    }
}
#pragma warning restore 1591
