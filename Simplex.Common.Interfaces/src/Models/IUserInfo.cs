using System;

namespace Simplex.Common.Interfaces.Models
{
	/// <summary>
	/// The signed-in user; Id names the user's local database file.
	/// </summary>
	public interface IUserInfo
	{
		Guid Id { get; }
	}
}
