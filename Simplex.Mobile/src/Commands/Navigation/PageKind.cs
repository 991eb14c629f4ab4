/*
 * Lists page kinds; Home is the sole member, so default(PageKind) is Home.
 */
namespace Simplex.Mobile.Commands.Navigation
{
    public enum PageKind
    {
        Home
    }
}
