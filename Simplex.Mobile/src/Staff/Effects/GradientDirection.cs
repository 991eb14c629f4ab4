/*
 * Eight gradient directions: four sides, then four corners; ToRight is zero, the default.
 */
namespace Simplex.Mobile.Staff.Effects
{
    public enum GradientDirection
    {
        ToRight,
        ToLeft,
        ToTop,
        ToBottom,
        ToTopLeft,
        ToTopRight,
        ToBottomLeft,
        ToBottomRight
    }
}
