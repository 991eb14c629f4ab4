/*
 * Inherits the fields and rules of CreateLicenseModel and adds a required nullable Guid Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Simplex.Common.Web.Infrastructure.Models
{
	public class UpdateLicenseModel : CreateLicenseModel
	{
		[Required]
		public Guid? Id { get; set; }
	}
}
