/*
 * Wraps a Guid sequence in Ids, which is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class IdContainerModel
    {
        public IdContainerModel()
        {
        }

        public IEnumerable<Guid> Ids { get; set; }
    }
}
