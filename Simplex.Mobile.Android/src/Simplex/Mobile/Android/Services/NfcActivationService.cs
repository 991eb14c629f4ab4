/*
 * Turns Activate and Deactivate calls into Activated and Deactivated events, so subscribers learn
 * of each request without holding a reference to the caller.
 */
using System;
using Android.OS;
using Simplex.Common.Interfaces.Services.Scanner;

namespace Simplex.Mobile.Android.Services
{

    class NfcActivationService : INfcActivationService
    {
        public event EventHandler Activated;
        public event EventHandler Deactivated;

        public void Activate()
        {
            // With no subscribers, the call does nothing.
            Activated?.Invoke(this, EventArgs.Empty);
        }

        public void Deactivate()
        {
            Deactivated?.Invoke(this, EventArgs.Empty);
        }
    }
}
