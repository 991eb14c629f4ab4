/*
 * Runs an async action while holding a partial wake lock, which keeps the CPU running when the
 * screen turns off. The constructor registers this instance in the Unity container as
 * IBackgroundService, so creating one makes it resolvable. RunInBackgroundMode starts the action
 * on a thread-pool task, releases the lock when the action ends, and completes only after the
 * action does.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using System.Timers;
using Acr.UserDialogs;
using Simplex.Common.Interfaces.Services.Core;
using Timer = System.Timers.Timer;
using Unity;

namespace Simplex.Mobile.Android.Services
{
    class BackgroundService : IBackgroundService
    {
        public BackgroundService(IUnityContainer container)
        {
            container.RegisterInstance<IBackgroundService>(this);
        }

        public async Task RunInBackgroundMode(Func<Task> action, string name = "SimplexBackgroundTask")
        {
            PowerManager powerManager = (PowerManager)Application.Context.GetSystemService(Context.PowerService);
            // The name tags the wake lock in system diagnostics; callers can pass their own name
            // to tell tasks apart.
            PowerManager.WakeLock wakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial, name);
            wakeLock.Acquire();
            var taskEnded = false;
            // StartNew with an async lambda returns a Task<Task>; Unwrap makes this await finish
            // when the action ends, and rethrow what the action throws.
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    await action.Invoke();
                }
                finally
                {
                    // Released whether the action completes or throws.
                    wakeLock.Release();
                    taskEnded = true;
                }
            }).Unwrap();
            // Checks the flag set in the finally block once a second until it is true.
            await Task.Factory.StartNew(async () =>
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                while (!taskEnded)
                {
                    await Task.Delay(1000);
                }
                stopwatch.Stop();
            }).Unwrap();
        }
    }
}
