/*
 * Resolves to the effect registered as Simplex.ClearEntryEffect, and OnClearEntryAction raises
 * ClearEntryAction, doing nothing without subscribers.
 */
using System;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Effects
{
    public class ClearEntryEffect : RoutingEffect
    {
        public ClearEntryEffect() : base("Simplex.ClearEntryEffect")
        {
        }

        public event Action ClearEntryAction;

        public void OnClearEntryAction()
        {
            ClearEntryAction?.Invoke();
        }
    }
}
