using Simplex.Common.Interfaces.Models;

namespace Simplex.Common.Interfaces.Services.Data
{
	/// <summary>
	/// GetConnectionString builds on the values from SetUser and SetDatabaseName, so call both
	/// setters first.
	/// </summary>
	public interface IConnectionStringFactory
	{
		void SetUser(IUserInfo user);

		string GetConnectionString();

		void SetDatabaseName(string name);
	}
}
