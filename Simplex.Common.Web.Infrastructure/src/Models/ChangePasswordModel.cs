/*
 * Carries three settable strings, Email, Password and OldPassword, with no validation or logic.
 */
namespace Simplex.Common.Web.Infrastructure.Models
{
	public class ChangePasswordModel
	{
		public string Email
		{
			get; set;
		}

		public string Password
		{
			get; set;
		}

		public string OldPassword
		{
			get; set;
		}
	}
}
