/*
 * Gives an entity a last update time and a nullable removal time.
 */
using System;

namespace Simplex.Common.Interfaces.Models
{
	public interface IUpdatableEntity
	{
		public DateTime UpdateDate { get; set; }

		public DateTime? RemovedDate { get; set; }
	}
}
