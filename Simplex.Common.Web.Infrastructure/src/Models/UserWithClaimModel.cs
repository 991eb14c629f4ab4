/*
 * Holds a user's Guid Id with Email, Role, Provider and Name strings.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
	public class UserWithClaimModel
	{
		public Guid Id { get; set; }
		
		public string Email { get; set; }

		public string Role { get; set; }

		public string Provider { get; set; }

		public string Name { get; set; }
	}
}
