/*
 * Shows two kinds of Android alert dialogs. Create builds a one-button dialog and uses a flag
 * shared by its button and dismiss handlers to tell a button press from any other close.
 * CreateDynamic replaces any earlier dynamic alert, found by a fixed fragment tag, with a dialog
 * fragment whose message a thread-pool Timer refreshes from textBuilder(elapsed time) every
 * updateInterval. Once visibilityInterval has passed, the timer closes the fragment on the UI
 * thread and calls timeoutAction. The fragment keeps the timer and stops it in OnDismiss, so
 * closing early with Back also ends the updates and runs dismissAction through the key listener.
 */
using System;
using System.Threading;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Content;

public class AlertDialogService
{
    /// <summary>
    /// CreateDynamic casts this to Activity for its fragment manager and UI thread, so that method
    /// needs an Activity here.
    /// </summary>
    private readonly Context _context;

    /// <summary>
    /// Only one dynamic alert is kept; this tag finds the earlier one so it can be replaced.
    /// </summary>
    private const string FRAGMENT_TAG = "DynamicAlert_Fragment";

    public AlertDialogService(Context context)
    {
        _context = context;
    }

    public void Create(string title, string message, string button, Action okAction, Action dismissAction)
    {
        using (var builder = new AlertDialog.Builder(_context))
        {
            builder.SetTitle(title);
            builder.SetMessage(message);
            // Starts true so that every close counts as a cancel unless the button handler clears
            // it. Android dismisses the dialog after running the positive-button handler, so the
            // dismiss listener sees false after a button press and dismissAction is skipped.
            var isCanceled = true;
            builder.SetPositiveButton(button, (senderAlert, args) =>
            {
                isCanceled = false;
                okAction();
            });
            builder.SetOnDismissListener(new OnDismissListener(() =>
            {
                if (isCanceled)
                {
                    dismissAction();
                }
            }));
            builder.Create().Show();
        }
    }

    /// <summary>
    /// Example with visibilityInterval 10 s and updateInterval 1 s: ticks near 0 to 9 s update the
    /// text, and the first tick whose measured elapsed time is over 10 s closes the dialog.
    /// </summary>
    public void CreateDynamic(
        string title,
        Func<TimeSpan, string> textBuilder,
        Action timeoutAction,
        Action dismissAction,
        TimeSpan visibilityInterval,
        TimeSpan updateInterval)
    {
        var activity = _context as Activity;
        var fragmentManager = activity.FragmentManager;
        var fragmentTransaction = fragmentManager.BeginTransaction();
        var prev = fragmentManager.FindFragmentByTag(FRAGMENT_TAG);
        if (prev != null)
        {
            fragmentTransaction.Remove(prev);
        }

        fragmentTransaction.DisallowAddToBackStack();
        // The initial text is built for zero elapsed time, so the dialog has a message before the
        // first tick.
        DynamicAlertDialogFragment alertDialogFragment =
            DynamicAlertDialogFragment.Instance(activity, title, textBuilder(TimeSpan.Zero), dismissAction);
        // Showing through the transaction commits it, which removes the previous dynamic alert.
        alertDialogFragment.Show(fragmentTransaction, FRAGMENT_TAG);

        var startTime = DateTime.Now;
        // Declared before the assignment so the callback can refer to it. With a due time of zero,
        // the first tick can run before the assignment, hence the null-conditional calls.
        Timer timer = null;
        timer = new Timer(_ =>
        {
            var intervalFromStart = DateTime.Now - startTime;
            if (intervalFromStart > visibilityInterval)
            {
                // Stops further ticks before closing, so no later tick posts a message update to
                // the disposed fragment.
                timer?.Change(Timeout.Infinite, Timeout.Infinite);
                // Timer callbacks run on a pool thread, but the dismissal and disposal must happen
                // on the UI thread.
                activity.RunOnUiThread(() =>
                {
                    var prev = fragmentManager.FindFragmentByTag(FRAGMENT_TAG);
                    if (prev != null)
                    {
                        fragmentTransaction.Remove(prev);
                    }

                    alertDialogFragment.Dismiss();
                    alertDialogFragment.Dispose();
                    alertDialogFragment = null;
                });
                // Runs on the timer's thread right after posting the close, so it may run before
                // the dialog is actually gone.
                timeoutAction();
            }
            else
            {
                // The elapsed time is captured at this tick, and textBuilder runs later on the UI
                // thread.
                activity.RunOnUiThread(() => { alertDialogFragment.SetMessage(textBuilder(intervalFromStart)); });
            }
        }, null, TimeSpan.Zero, updateInterval);
        // Lets the fragment's OnDismiss stop the ticks when the dialog closes before the timeout.
        alertDialogFragment.Timer = timer;
    }

    /// <summary>
    /// Adapts a managed Action to the Java dismiss listener interface; the Java.Lang.Object base
    /// lets Android call it.
    /// </summary>
    private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private readonly Action _action;

        public OnDismissListener(Action action)
        {
            _action = action;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            _action();
        }
    }

    /// <summary>
    /// Closes the dialog and runs dismissAction on Back key-up, and returns true to consume that
    /// key. Any other key returns false and gets the dialog's default handling.
    /// </summary>
    private sealed class DialogInterfaceOnKeyListener : Java.Lang.Object, IDialogInterfaceOnKeyListener
    {
        private readonly Action _dismissAction;

        public DialogInterfaceOnKeyListener(Action dismissAction)
        {
            _dismissAction = dismissAction;
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                dialog.Dismiss();
                _dismissAction?.Invoke();
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Title and message travel in Arguments, while the context and the dismiss action are held in
    /// fields; a fragment that Android re-creates has neither and uses its activity.
    /// </summary>
    private sealed class DynamicAlertDialogFragment : DialogFragment
    {
        /// <summary>
        /// Set only in OnCreateDialog; SetMessage relies on the dialog having been created first.
        /// </summary>
        AlertDialog alertDialog;
        /// <summary>Stopped when the dialog goes away, however it is closed.</summary>
        internal Timer Timer;
        private readonly Context _context;
        private readonly Action _dismissAction;

        /// <summary>
        /// Stores title and message in the Arguments bundle under the keys OnCreateDialog reads
        /// back.
        /// </summary>
        public static DynamicAlertDialogFragment Instance(Context context, string title, string message,
            Action dismissAction)
        {
            var frag = new DynamicAlertDialogFragment(context, dismissAction);
            var args = new Bundle();
            args.PutString("title", title);
            args.PutString("message", message);
            frag.Arguments = args;
            return frag;
        }

        /// <summary>
        /// Used when Android re-creates the fragment; the context and dismiss action then stay
        /// null.
        /// </summary>
        public DynamicAlertDialogFragment()
        {
        }

        public DynamicAlertDialogFragment(Context context, Action dismissAction)
        {
            _context = context;
            _dismissAction = dismissAction;
        }

        [Obsolete]
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            string title = Arguments.GetString("title");
            string message = Arguments.GetString("message");
            // The key listener ties Back to _dismissAction.
            alertDialog = new AlertDialog.Builder(_context ?? Activity)
                .SetIcon(17301659)
                .SetTitle(title)
                .SetMessage(message)
                .SetOnKeyListener(new DialogInterfaceOnKeyListener(_dismissAction))
                .Create();
            return alertDialog;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Stops the timer before the base dismissal so no further message updates are posted.
            Timer?.Change(Timeout.Infinite, Timeout.Infinite);
            base.OnDismiss(dialog);
        }

        public void SetMessage(string message)
        {
            // Called from a UI-thread action, where RunOnUiThread runs at once; from another
            // thread it posts the update.
            var activity = _context as Activity;
            activity.RunOnUiThread(() =>
            {
                alertDialog.SetMessage(message);
            });
        }
    }
}
