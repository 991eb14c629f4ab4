/*
 * BaseOrganizationModel requires only LicenseId, whose nullable type lets Required reject a
 * missing value. OrganizationModel adds a Guid Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Simplex.Common.Web.Infrastructure.Models
{
	public class BaseOrganizationModel
    {
        public string Name { get; set; }

		public string Description { get; set; }

		public string AdminEmail { get; set; }

        [Required]
        public Guid? LicenseId { get; set; }
    }

    public class OrganizationModel : BaseOrganizationModel
    {
        public Guid Id { get; set; }
    }
}
