/*
 * Validation attributes make LicenseId and Status required and limit UsersCount to 0–10000 when
 * set. UpdateLicenseModel inherits these rules.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Simplex.Common.Web.Infrastructure.Models
{
	public class CreateLicenseModel
	{
		[Required]
		public string LicenseId { get; set; }
		public string OrganizationName { get; set; }
		[Required]
		public byte? Status { get; set; }
		public DateTime? ExpirationDate { get; set; }
		[Range(0, 10000)]
		public uint? UsersCount { get; set; }
		public string Description { get; set; }
	}
}
