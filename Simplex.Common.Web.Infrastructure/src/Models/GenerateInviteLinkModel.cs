/*
 * Carries Role, Email and organization strings plus an optional OrganizationId Guid, with no
 * validation attributes.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class GenerateInviteLinkModel
    {
        public string Role { get; set; }

        public Guid? OrganizationId { get; set; }

        public string Email { get; set; }

        public string OrganizationName { get; set; }

        public string OrganizationDescription { get; set; }
    }
}
