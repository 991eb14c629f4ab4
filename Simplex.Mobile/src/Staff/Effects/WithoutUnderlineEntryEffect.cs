/*
 * A routing effect with no settings that resolves to the id Simplex.WithoutUnderlineEntryEffect.
 */
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Effects
{
    public class WithoutUnderlineEntryEffect : RoutingEffect
    {
        public WithoutUnderlineEntryEffect() : base("Simplex.WithoutUnderlineEntryEffect")
        {
        }
    }
}
