/*
 * Combines the sensor entity contracts, unique identity and the UI selection flag into one model.
 * It adds a tag list and a parameter array that has only a getter, so the array can't be replaced
 * through this interface.
 */
using System.Collections.Generic;
using Senticode.Base.Interfaces;
using Simplex.Common.Interfaces.Models.Sensor.SensorEntity;
using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;

namespace Simplex.Common.Interfaces.Models.Sensor
{
    public interface ISensorModel : ISensorBase, IUniqueEntity, ISensorGeneral, ISensorTMSetup, ISensorInformation, ISensorSensorTagInfo, ISensorUiObject
    {
        List<string> Tags { get; set; }
        ISensorParameter[] Parameters { get; }
    }
}
