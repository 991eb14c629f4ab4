/*
 * Marks an entity with an optional organization id, which may be null.
 */
using System;

namespace Simplex.Common.Interfaces.Models
{
	public interface IOrganization
    {
        public Guid? OrganizationId { get; set; }
    }
}
