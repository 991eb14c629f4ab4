// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation: the popup stack. Pushing shows a page (its Appearing),
// popping hides it (its Disappearing); both run on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToList(); }
        }

        /// <summary>The popups of an ended process are gone.</summary>
        internal void Clear()
        {
            lock (_stack) _stack.Clear();
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                // A page already on the stack is added again here, and nothing animates;
                // Rg.Plugins.Popup throws on a second push of the same page and animates the popup
                // in.
                lock (_stack) _stack.Add(page);
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PopupPage page;
                lock (_stack)
                {
                    if (_stack.Count == 0) throw new InvalidOperationException("There is no page on the popup stack.");
                    page = _stack[_stack.Count - 1];
                    _stack.RemoveAt(_stack.Count - 1);
                }
                page.SendDisappearing();
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                List<PopupPage> pages;
                lock (_stack)
                {
                    pages = _stack.ToList();
                    _stack.Clear();
                }
                for (var i = pages.Count - 1; i >= 0; i--) pages[i].SendDisappearing();
            });
        }
    }
}
