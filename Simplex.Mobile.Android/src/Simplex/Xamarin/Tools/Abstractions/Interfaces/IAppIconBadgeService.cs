namespace Simplex.Xamarin.Tools.Abstractions.Interfaces
{
    /// <summary>
    /// The count shown in the badge on the app's icon.
    /// </summary>
    public interface IAppIconBadgeService
    {
        int CurrentBadgeNumber { get; }

        void Clear();

        void Push(int badgeNumber, string title = null);

        void IncrementPush(string title = null);
    }
}
