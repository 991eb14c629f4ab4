/*
 * Holds one sensor type for ISensorType as four settable properties, with no logic or validation.
 */
using System;
using Simplex.Common.Interfaces.Models;

namespace Simplex.Common.Entities
{
    public class SensorType : ISensorType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid TypeOfSignalId { get; set; }
        public string SecondaryUnit { get; set; }
    }
}
