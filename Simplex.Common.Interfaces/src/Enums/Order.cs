/*
 * Declares a two-value sort direction: ascending or descending.
 */
namespace Simplex.Common.Interfaces.Enums
{
	public enum Order
	{
		Ascending,
		Descending
	}
}
