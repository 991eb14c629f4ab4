namespace Simplex.Common.Interfaces.Models.Sensor
{
	/// <summary>
	/// Common root of the stored sensor (ISensor) and the display model (ISensorModel).
	/// </summary>
	public interface ISensorBase
	{
	}
}
