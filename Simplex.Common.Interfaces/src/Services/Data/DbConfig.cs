/*
 * Picks a database configuration: the default one or the main database.
 */
namespace Simplex.Common.Interfaces.Services.Data
{
    public enum DbConfig
	{
		Default,
		MainDataBase
	}
}
