/*
 * Holds the parameters of a sensing element as a settable list of strings.
 */
using System.Collections.Generic;

namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorSensingElement
	{
        List<string> Parameters { get; set; }
	}
}
