/*
 * Flat sensor record with no logic. TypeOfSignalId, SensorTypeId and SamplingRateId are Guids,
 * while SignalUnitId and each Filter Id are strings. The calibration, range and tag fields are
 * plain text, with no parsing here.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class SensorModel
    {
        public SensorModel()
        {
        }

        /// <summary>
        /// Guid.Empty until set, since Guid is a value type.
        /// </summary>
        public Guid Id { get; set; }

        public Guid TypeOfSignalId { get; set; }

        public string SignalUnitId { get; set; }

        public Guid SensorTypeId { get; set; }

        /// <summary>
        /// AddSensorSourceApi.CheckUniqueSignalName builds the path for checking this name's
        /// uniqueness while excluding a given sensor id.
        /// </summary>
        public string SignalName { get; set; }

        public bool IsObsolete { get; set; }

        public string TestObjectComment1 { get; set; }

        public string TestObjectComment2 { get; set; }

        public string TestObjectComment3 { get; set; }

        public string PreviewPicture { get; set; }

        public string SerialNo { get; set; }

        public Guid SamplingRateId { get; set; }

        public string FilterTypeId { get; set; }

        public string FilterFRQUpperId { get; set; }

        public string FilterFRQLowerId { get; set; }

        public string FilterCharacteristicId { get; set; }

        public string FilterOrder { get; set; }

        public string Supplier { get; set; }

        public string SensorName { get; set; }

        public string OrderNo { get; set; }

        public string LastCalibration { get; set; }

        public string CalibrationInterval { get; set; }

        public string RangeUpperUnit { get; set; }

        public string RangeLowerUnit { get; set; }

        public string TagTEDS { get; set; }

        public string Tags { get; set; }

        public string ZalveroId { get; set; }
    }
}
