/*
 * Measurement setup of a sensor, all stored as strings. It covers sampling rate and sample time,
 * filter type, upper and lower frequencies, characteristic and order, and three test object
 * comments.
 */
namespace Simplex.Common.Interfaces.Models.Sensor.SensorEntity
{
	public interface ISensorTMSetup
	{
		string SamplingRate { get; set; }

		string SampleTime { get; set; }

		string FilterType { get; set; }

		string FilterFRQUpper { get; set; }

		string FilterFRQLower { get; set; }

		string TestObjectCommentI { get; set; }

		string TestObjectCommentII { get; set; }

		string TestObjectCommentIII { get; set; }

		string FilterCharacteristic { get; set; }

		string FilterOrder { get; set; }
	}
}
