/*
 * Shows a close icon at the end of an Android EditText while it holds text, and clears the text
 * when that icon is tapped. ClearEntryEffect looks up its shared Forms effect, then hooks a text
 * watcher, focus changes and clicks. Each of these sets or removes the end drawable and, when text
 * is present, installs an OnDrawableTouchListener. That listener checks whether the finger lifted
 * over the icon, empties the text and calls OnClearEntryAction on the shared effect so Forms code
 * can react.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;

using Java.Lang;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms.Platform.Android;
using AndroidWidget = Android.Widget;

[assembly: Xamarin.Forms.ExportEffect(typeof(Simplex.Mobile.Android.Effects.ClearEntryEffect), "ClearEntryEffect")]

namespace Simplex.Mobile.Android.Effects
{
    using global::Xamarin.Forms;
    using AView = global::Android.Views.View;
    using AText = global::Android.Text;
    public class ClearEntryEffect : PlatformEffect
    {
        /// <summary>
        /// Holds the Forms-side effect attached to the same element, or null if there is none; the
        /// listeners receive it so a clear can be reported back.
        /// </summary>
        internal Staff.Effects.ClearEntryEffect CommonClearEntryEffect;
        /// <summary>
        /// Kept so that OnDetached removes the exact watcher instance that was added.
        /// </summary>
        OnTextChangedListener _textChangedListener;
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {
            // The cast throws when the control is not an EditText, so this effect fits only
            // elements whose native control is one.
            var editText = (AndroidWidget.EditText)Control;
            editText.RemoveTextChangedListener(_textChangedListener);
            editText.FocusChange -= EditText_FocusChange;
            editText.Click -= EditText_Click;
        }

        void ConfigureControl()
        {
            // Yields null when the element carries no such effect; the listeners only call into it
            // through a null-conditional call.
            CommonClearEntryEffect = (Staff.Effects.ClearEntryEffect)Element.Effects.FirstOrDefault(e => e is Staff.Effects.ClearEntryEffect);

            var editText = (AndroidWidget.EditText)Control;
            // ConfigureControl runs on every attach, and OnDetached removes what it adds.
            editText.AddTextChangedListener(_textChangedListener = new OnTextChangedListener(editText)
            {
                CurrentClearEntryEffectListener = CommonClearEntryEffect
            });
            editText.FocusChange += EditText_FocusChange;
            editText.Click += EditText_Click;
        }
        void EditText_Click(object sender, EventArgs e)
        {
            // Only the Forms EditText subclass is handled on click; any other sender is ignored.
            if (!(sender is FormsEditText entry))
            {
                return;
            }

            if (string.IsNullOrEmpty(entry.Text))
            {
                // Passing 0 for all four positions removes every compound drawable, which hides
                // the close icon.
                entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
            else
            {
                // The argument order is start, top, end, bottom, so the icon sits at the end of
                // the field.
                entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_close, 0);
                // A view holds a single touch listener, so each click replaces the previous one
                // with a fresh instance.
                entry.SetOnTouchListener(new OnDrawableTouchListener()
                {
                    CurrentClearEntryEffect = CommonClearEntryEffect
                });
            }
        }

        void EditText_FocusChange(object sender, AView.FocusChangeEventArgs e)
        {
            if (!(sender is AndroidWidget.EditText entry))
            {
                return;
            }

            // The icon shows only while the field is focused and non-empty; losing focus always
            // hides it.
            if (e.HasFocus)
            {
                if (string.IsNullOrEmpty(entry.Text))
                {
                    entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
                }
                else
                {
                    entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_close, 0);
                    entry.SetOnTouchListener(new OnDrawableTouchListener()
                    {
                        CurrentClearEntryEffect = CommonClearEntryEffect
                    });
                }

            }
            else
            {
                entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }

    }

    /// <summary>
    /// Watches the EditText's text so the icon appears as soon as text is typed and disappears when
    /// the text is deleted, whatever the focus or click state.
    /// </summary>
    public class OnTextChangedListener : Java.Lang.Object, AText.ITextWatcher
    {
        /// <summary>
        /// Passed on to each touch listener this watcher installs.
        /// </summary>
        internal Staff.Effects.ClearEntryEffect CurrentClearEntryEffectListener { get; set; }

        readonly AndroidWidget.EditText _editText;

        public OnTextChangedListener(AndroidWidget.EditText editText)
        {
            _editText = editText;
        }

        public void AfterTextChanged(AText.IEditable s)
        {
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            // s is the whole new text, so the icon stays while any text remains.
            if (string.IsNullOrEmpty(s?.ToString()))
            {
                _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
            else
            {
                _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_close, 0);
                _editText.SetOnTouchListener(new OnDrawableTouchListener()
                {
                    CurrentClearEntryEffect = CurrentClearEntryEffectListener
                });
            }
        }
    }

    public class OnDrawableTouchListener : Java.Lang.Object, AView.IOnTouchListener
    {
        internal Staff.Effects.ClearEntryEffect CurrentClearEntryEffect { get; set; }

        /// <summary>
        /// Returns true only when a lift lands on the close icon, which consumes the event; every
        /// other touch returns false so the EditText handles it as usual.
        /// </summary>
        public bool OnTouch(AView v, global::Android.Views.MotionEvent e)
        {
            if(v is AndroidWidget.EditText entry)
            {
                if (e.Action == global::Android.Views.MotionEventActions.Up)
                {
                    if (!string.IsNullOrEmpty(entry.Text))
                    {
                        // Sets the icon again before the hit test, so an end drawable is present
                        // whenever there is text.
                        entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_close, 0);
                    }

                    // Index 2 is the right-hand drawable in GetCompoundDrawables' left, top,
                    // right, bottom order.
                    if (entry.GetCompoundDrawables()[2] != null)
                    {
                        // The touch's X is relative to the view, so it is compared with the view's Width.
                        if (e.GetX() >= (entry.Width - entry.GetCompoundDrawables()[2].Bounds.Width()))
                        {
                            // For example, in a view 600 wide with a 48-wide icon, a lift at X of
                            // 552 or more clears the field.
                            entry.Text = string.Empty;
                            // Emptying Text also fires OnTextChanged, which removes the icon
                            // before the shared effect is notified.
                            FireClearTextEvent(CurrentClearEntryEffect);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// clearEntryEffect is null when the element has no shared ClearEntryEffect; the field is
        /// then cleared without any notification.
        /// </summary>
        void FireClearTextEvent(Staff.Effects.ClearEntryEffect clearEntryEffect)
        {
            clearEntryEffect?.OnClearEntryAction();
        }
    }
}
