/*
 * Contract for a stored sensor image: raw bytes plus a name and a type, linked to its sensor by
 * SensorId.
 */
using System;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Models
{
	public interface ISensorPicture : IUniqueEntity
	{
		public Guid SensorId { get; set; }
		public byte[] Picture { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
	}
}
