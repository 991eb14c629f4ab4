/*
 * One sensor parameter entry: signal, sensing element and SignalNameI18N, all strings.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorUIObject
{
	public interface ISensorParameter
	{
		string Signal { get; set; }

		string SensingElement { get; set; }

		string SignalNameI18N { get; set; }
	}
}
