namespace Simplex.Xamarin.Tools.Abstractions.Interfaces
{
    /// <summary>
    /// Local notifications; ShowNotification returns the id of the notification shown.
    /// </summary>
    public interface INotificationService
    {
        void Initialize();

        int ShowNotification(string title, string message);
    }
}
