namespace Simplex.Xamarin.Tools.Abstractions.Interfaces
{
    /// <summary>
    /// Colours the phone's status bar.
    /// </summary>
    public interface IStatusBarColorManager
    {
        void SetStatusBarColor(global::Xamarin.Forms.Color color);
    }
}
