/*
 * Pairs a sensor type's Guid and name with a list of child Guids, which is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class SensorTypeChildrenModel
    {
        public SensorTypeChildrenModel()
        {
        }

        public Guid SensorTypeId { get; set; }

        public string SensorTypeName { get; set; }

        public List<Guid> Children { get; set; }
    }
}
