/*
 * Holds a Value string with its own Id, SensorId and ParameterTypeId Guids and a
 * LastCalculatedDescription, and has no logic.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class DynamicParameterValueModel
    {
        public DynamicParameterValueModel()
        {
        }

        public Guid Id { get; set; }

        public Guid SensorId { get; set; }

        public Guid ParameterTypeId { get; set; }

        public string Value { get; set; }

        public string LastCalculatedDescription { get; set; }
    }
}
