/*
 * Holds a sensor's tags as one string, unlike the string list in ISensorModel.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorTags
	{
		public string Tags { get; set; }
	}
}
