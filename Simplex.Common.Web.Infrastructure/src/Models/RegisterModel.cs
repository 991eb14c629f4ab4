/*
 * Carries Email, Password, Code, Role and Name strings and an optional Guid Id, with no
 * validation.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class RegisterModel
    {
		public string Email { get; set; }

		public string Password { get; set; }

		public string Code { get; set; }

		public string Role { get; set; }

		public string Name { get; set; }

		public Guid? Id { get; set; }
	}
}
