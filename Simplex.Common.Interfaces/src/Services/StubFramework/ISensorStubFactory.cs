/*
 * Produces a sequence of sensors as a stub for the sensor database, made with random content by
 * its name.
 */
using System.Collections.Generic;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Models.Sensor;

namespace Simplex.Common.Interfaces.Services.StubFramework
{
	public interface ISensorStubFactory
	{
		public IEnumerable<ISensor> CreateRandomSensorDbStub();
	}
}
