/*
 * Names five menus; with no explicit values, Main is zero and the enum's default.
 */
namespace Simplex.Mobile.Commands.Navigation
{
    public enum MenuKind
    {
        Main,
        Licenses,
        Settings,
        About,
        Localization
    }
}
