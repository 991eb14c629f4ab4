/*
 * Contract for a uniquely identified sensor type with a name, a signal-type id and a secondary
 * unit.
 */
using System;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Models
{
	public interface ISensorType : IUniqueEntity
	{
		public string Name { get; set; }

		public Guid TypeOfSignalId { get; set; }

		public string SecondaryUnit { get; set; }
	}
}
