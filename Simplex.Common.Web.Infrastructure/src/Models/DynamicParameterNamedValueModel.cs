/*
 * Has every field of DynamicParameterValueModel plus an EditOptions value and a ParameterTypeName
 * string, without inheriting from it. It has no logic or validation.
 */
using System;
using Simplex.Common.Interfaces.Enums;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class DynamicParameterNamedValueModel
    {
        public DynamicParameterNamedValueModel()
        {
        }

        public Guid Id { get; set; }

        public Guid SensorId { get; set; }

        public Guid ParameterTypeId { get; set; }

        public EditOptions EditOption { get; set; }

        public string ParameterTypeName { get; set; }

        public string Value { get; set; }

        public string LastCalculatedDescription { get; set; }
    }
}
