/*
 * Holds one Guid-identified Value with its ValueI18N, default and obsolete flags, SortValue and
 * DependentValue, and has no logic.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
	public class DynamicParameterAvailableValueModel
	{
		public Guid Id { get; set; }
		public string Value { get; set; }
        public string ValueI18N { get; set; }
		public bool IsDefault { get; set; }
        public bool IsObsolete { get; set; }
        public int SortValue { get; set; }
		public string DependentValue { get; set; }
	}
}
