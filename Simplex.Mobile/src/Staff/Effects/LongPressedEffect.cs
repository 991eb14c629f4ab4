/*
 * Pairs a routing effect id with attached Command and CommandParameter properties that store a
 * command and its argument on any view. The effect holds no state itself, so the command is read
 * back from the view it is attached to through GetCommand and GetCommandParameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// Both attached properties default to null, so a view without a set command returns null
        /// from GetCommand. These properties are owned by LongPressedEffect, which keeps them apart
        /// from the same-named ones on ShortPressedEffect.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

        public LongPressedEffect() : base("Simplex.LongPressedEffect")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand) view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }
}
