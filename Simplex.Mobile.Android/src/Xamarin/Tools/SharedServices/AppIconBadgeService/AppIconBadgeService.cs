using System.Diagnostics.CodeAnalysis;
using Simplex.Xamarin.Tools.Abstractions.Interfaces;
using Unity;
using Application = Android.App.Application;

namespace Xamarin.Tools.SharedServices.AppIconBadgeService
{
    /// <summary>
    /// Keeps the last count in CurrentBadgeNumber and sends every change to Android.Badge. The
    /// instance registers itself as IAppIconBadgeService when constructed.
    /// </summary>
    public class AppIconBadgeService: IAppIconBadgeService
    {
        #region Implements IAppIconBadgeService

        public AppIconBadgeService(IUnityContainer container)
        {
            container.RegisterInstance<IAppIconBadgeService>(this);
        }
        
        /// <summary>
        ///     Removes the icon badge from the application icon and also clears
        ///     the CurrentBadgeNumber property.
        /// </summary>
        public void Clear()
        {
            // Resets the stored count too, so a later IncrementPush starts again from 1.
            CurrentBadgeNumber = 0;
            Android.Badge.ApplyBadgeCount(Application.Context,
                0);
        }

        /// <summary>
        ///     Resets the badge number (notification count) to given value.
        /// </summary>
        /// <param name="badgeNumber">New badge or notification count value to show.</param>
        /// <param name="title">Not used.</param>
        public void Push(int badgeNumber, string title = null)
        {
            // Stored and sent exactly as given.
            CurrentBadgeNumber = badgeNumber;
            Android.Badge.ApplyBadgeCount(Application.Context, badgeNumber);
        }

        /// <summary>
        ///     Returns the CurrentBadgeNumber property value.
        /// </summary>
        /// <returns>The publicly set value CurrentBadgeNumber property.</returns>
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        public int CurrentBadgeNumber { get; private set; }


        /// <summary>
        ///     Adds to the badge number (notification count) by incrementing by 1.
        /// </summary>
        /// <param name="title">Not used.</param>
        public void IncrementPush(string title = null)
        {
            // Counts from the stored value, not from what the launcher shows. Example: Push(4)
            // followed by IncrementPush() shows 5.
            CurrentBadgeNumber = CurrentBadgeNumber + 1;
            Android.Badge.ApplyBadgeCount(Application.Context, CurrentBadgeNumber);
        }

        #endregion
    }
}
