using System;
using Simplex.Common.Interfaces.Models;

namespace Simplex.Common.Entities
{
    /// <summary>
    /// A sensor's large picture; Picture is sent as base64 in JSON.
    /// </summary>
    public class SensorPicture : ISensorPicture
    {
        public Guid Id { get; set; }
        public Guid SensorId { get; set; }
        public byte[] Picture { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
