/*
 * Carries one sensor's data as plain auto-properties behind ISensor, with no methods, defaults or
 * validation, so each value is exactly what was last assigned. Apart from the identifier, the two
 * dates, IsObsolete and Parameters, every field is a string, so rates, frequencies, filter order
 * and calibration values get no type checking here.
 */
using System;
using System.Collections.Generic;
using Simplex.Common.Interfaces.Models.Sensor;

namespace Simplex.Common.Entities
{
    /// <summary>
    /// A sensor as the sensor service sends and receives it. It holds no navigation properties, so
    /// the whole object is the request body of an update.
    /// </summary>
    public class Sensor : ISensor
    {
        public Guid Id { get; set; }

        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// Nullable, so a sensor without this date carries null, while UpdateDate, being a plain
        /// DateTime, reads DateTime.MinValue when never set.
        /// </summary>
        public DateTime? RemovedDate { get; set; }

        public string SensorType { get; set; }
        public string SignalType { get; set; }
        public string SignalUnit { get; set; }
        public string SignalName { get; set; }
        public bool IsObsolete { get; set; }

        public string SamplingRate { get; set; }
        public string SampleTime { get; set; }
        public string FilterType { get; set; }
        public string FilterFRQUpper { get; set; }
        public string FilterFRQLower { get; set; }
        public string TestObjectCommentI { get; set; }
        public string TestObjectCommentII { get; set; }
        public string TestObjectCommentIII { get; set; }
        public string FilterCharacteristic { get; set; }
        public string FilterOrder { get; set; }

        public string SensorSupplier { get; set; }
        public string SensorName { get; set; }
        public string SensorOrderNo { get; set; }
        public string SensorSerialNo { get; set; }
        public string SensorLastCalibration { get; set; }
        public string SensorCalInterval { get; set; }
        public string SensorRangeUpperUnit { get; set; }
        public string SensorRangeLowerUnit { get; set; }
        public string SensorPreviewPicture { get; set; }

        public string TagTEDS { get; set; }
        public string ZalveroId { get; set; }

        /// <summary>
        /// No initializer: Parameters stays null until assigned, so readers must handle null as
        /// well as an empty list.
        /// </summary>
        public List<string> Parameters { get; set; }

        public string Tags { get; set; }
    }
}
