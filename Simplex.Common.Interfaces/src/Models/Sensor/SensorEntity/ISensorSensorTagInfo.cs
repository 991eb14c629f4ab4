/*
 * Two tag fields for a sensor, TagTEDS and ZalveroId, both strings.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorSensorTagInfo
	{
		string TagTEDS { get; set; }

		string ZalveroId { get; set; }
	}
}
