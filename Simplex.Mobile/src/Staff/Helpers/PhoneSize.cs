/*
 * Three size buckets in ascending order, numbered 0 to 2; Small is the default.
 */
namespace Simplex.Mobile.Staff.Helpers
{
    public enum PhoneSize
    {
        Small,
        Normal,
        Big
    }
}
