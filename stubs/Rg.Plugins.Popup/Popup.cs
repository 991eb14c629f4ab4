// Stand-in for Rg.Plugins.Popup.Popup (Android part): start-up and the Back key while popups are open.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Nothing is drawn here, so there are no renderers to register; the app's new process has no popups.</summary>
        public static void Init(global::Android.Content.Context context)
        {
            PopupNavigation.Instance.Clear();
            IsInitialized = true;
        }

        /// <summary>Back goes to the top popup: it is closed unless it handles Back itself (true).
        /// With no popup open, the handler runs (false).</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}
