/*
 * Kinds of tab page: Main plus four kinds named by single letters.
 */
namespace Simplex.Common.Interfaces.Enums
{
	public enum TabPageKind
	{
		Main,
		S,
		I,
		M,
		P
	}
}
