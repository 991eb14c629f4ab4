/*
 * Catalog details of a sensor, all held as strings: supplier, name, order and serial numbers, last
 * calibration and calibration interval, upper and lower range units, and a preview picture.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorInformation
	{
		string SensorSupplier { get; set; }

		string SensorName { get; set; }

		string SensorOrderNo { get; set; }

		string SensorSerialNo { get; set; }

		string SensorLastCalibration { get; set; }

		string SensorCalInterval { get; set; }

		string SensorRangeUpperUnit { get; set; }

		string SensorRangeLowerUnit { get; set; }

		string SensorPreviewPicture { get; set; }
	}
}
