// Stand-in for Android.App dialogs and fragments: a shown dialog is put to the phone's user through Phone.ShowAlert
// (logged, answered by a button or dismissed); Back goes to the dialog on top first. A DialogFragment shows the
// dialog its OnCreateDialog builds, on the UI thread after Show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> Showing = new List<Dialog>();
        private Task<int> _alert;
        internal string Title, Message;
        internal string[] Buttons = Array.Empty<string>();
        internal Action<int> Clicked;
        internal Action Canceled;
        internal IDialogInterfaceOnDismissListener DismissListener;
        internal IDialogInterfaceOnKeyListener KeyListener;

        public void Show() => UiThread.Run(() =>
        {
            if (Showing.Contains(this)) return;
            Showing.Add(this);
            var alert = _alert = Phone.ShowAlert(Title ?? string.Empty, Message ?? string.Empty, Buttons);
            alert.ContinueWith(t => UiThread.Post(() =>
            {
                if (_alert != alert || !Showing.Contains(this)) return;
                if (t.Result >= 0) Clicked?.Invoke(t.Result);
                else Canceled?.Invoke();
                Dismiss();
            }));
        });

        public void Dismiss() => UiThread.Run(() =>
        {
            if (!Showing.Remove(this)) return;
            Phone.Close(_alert);
            DismissListener?.OnDismiss(this);
        });

        /// <summary>Back on the dialog on top: its key listener first, else the dialog is cancelled.</summary>
        internal static bool BackToTop()
        {
            var dialog = Showing.LastOrDefault();
            if (dialog == null) return false;
            var down = dialog.KeyListener?.OnKey(dialog, Keycode.Back, new KeyEvent(KeyEventActions.Down)) == true;
            var up = dialog.KeyListener?.OnKey(dialog, Keycode.Back, new KeyEvent(KeyEventActions.Up)) == true;
            if (down || up || !Showing.Contains(dialog)) return true;
            dialog.Canceled?.Invoke();
            dialog.Dismiss();
            return true;
        }

        internal static void CloseAll()
        {
            foreach (var dialog in Showing.ToList()) Phone.Close(dialog._alert);
            Showing.Clear();
        }
    }

    public class AlertDialog : Dialog
    {
        public void SetMessage(string message) => Message = message;

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog = new AlertDialog();
            private EventHandler<DialogClickEventArgs> _positive;

            /// <summary>
            /// The context is ignored in this stub, while Android uses it for the dialog's theme
            /// and window.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            /// <summary>
            /// The icon is ignored in this stub, while Android shows it in the dialog's title area.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { _dialog.DismissListener = l; return this; }
            public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener l) { _dialog.KeyListener = l; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // This stub keeps only one button, so setting the positive button replaces the
                // whole button list. Android keeps positive, negative and neutral buttons apart.
                _dialog.Buttons = new[] { text };
                _positive = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var positive = _positive;
                _dialog.Clicked = which => positive?.Invoke(_dialog, new DialogClickEventArgs(-1));
                return _dialog;
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        /// <summary>The activity the fragment is added to.</summary>
        public Activity Activity { get; internal set; }
    }

    public class DialogFragment : Fragment
    {
        private Dialog _dialog;
        private FragmentManager _manager;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog();

        public void Show(FragmentManager manager, string tag) => UiThread.Post(() =>
        {
            _manager = manager;
            Activity = manager.Activity;
            manager.Added[tag] = this;
            _dialog = OnCreateDialog(null);
            _dialog.DismissListener = new Dismissed(this);
            _dialog.Show();
        });

        /// <summary>Commits the transaction (its removals first), then shows the fragment.</summary>
        public int Show(FragmentTransaction transaction, string tag)
        {
            var id = transaction.Commit();
            Show(transaction._manager, tag);
            return id;
        }

        public void Dismiss()
        {
            _dialog?.Dismiss();
            Remove();
        }

        /// <summary>The fragment's dialog went away: the fragment is removed.</summary>
        public virtual void OnDismiss(IDialogInterface dialog) => Remove();

        private void Remove()
        {
            foreach (var tag in _manager?.Added.Where(kv => kv.Value == this).Select(kv => kv.Key).ToList() ?? new List<string>()) _manager.Added.Remove(tag);
        }

        private sealed class Dismissed : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly DialogFragment _fragment;
            public Dismissed(DialogFragment fragment) => _fragment = fragment;
            public void OnDismiss(IDialogInterface dialog) => _fragment.OnDismiss(dialog);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Dictionary<string, Fragment> Added = new Dictionary<string, Fragment>();
        internal readonly Activity Activity;
        internal FragmentManager(Activity activity) => Activity = activity;

        public Fragment FindFragmentByTag(string tag) => Added.TryGetValue(tag, out var f) ? f : null;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    /// <summary>Changes take effect only on Commit.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly FragmentManager _manager;
        private readonly List<Fragment> _removed = new List<Fragment>();
        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        public FragmentTransaction Remove(Fragment fragment) { _removed.Add(fragment); return this; }
        public FragmentTransaction DisallowAddToBackStack() => this;

        public int Commit()
        {
            foreach (var f in _removed) (f as DialogFragment)?.Dismiss();
            // Always 0 in this stub, and removals happen at once. Android schedules a commit to
            // run later on the main thread and returns the back stack entry's identifier, or a
            // negative number when nothing was added to the back stack.
            return 0;
        }
    }
}
