namespace Simplex.Xamarin.Tools.Abstractions.Interfaces
{
    /// <summary>
    /// Ends the app.
    /// </summary>
    public interface IXamarinAppLifeCycleService
    {
        void Exit();
    }
}
