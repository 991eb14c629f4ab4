/*
 * General sensor fields: sensor type plus signal type, unit and name, all as strings, and an
 * obsolete flag.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorGeneral
	{
		string SensorType { get; set; }

		string SignalType { get; set; }

		string SignalUnit { get; set; }

		string SignalName { get; set; }

		bool IsObsolete { get; set; }
	}
}
