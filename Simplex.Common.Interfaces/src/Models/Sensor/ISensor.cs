using Senticode.Base.Interfaces;
using Simplex.Common.Interfaces.Models.Sensor.SensorEntity;

namespace Simplex.Common.Interfaces.Models.Sensor
{
	/// <summary>
	/// The sensor as stored and sent by the sensor service: Tags is one comma-separated string and
	/// Parameters a list of "name|value|i18nName" strings.
	/// </summary>
	public interface ISensor : ISensorBase, IUniqueEntity, IUpdatableEntity, ISensorGeneral, ISensorTMSetup, ISensorInformation, ISensorSensorTagInfo, ISensorSensingElement, ISensorTags
	{
	}
}
