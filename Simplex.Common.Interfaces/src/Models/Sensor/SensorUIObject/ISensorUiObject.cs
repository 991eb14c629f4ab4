/*
 * Adds a selection flag so a sensor can be marked as picked in the UI.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorUIObject
{
	public interface ISensorUiObject
	{
		bool IsSelected { get; set; }
	}
}
