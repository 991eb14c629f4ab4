// Stand-in for the web back end: the sensor service's database, read from the data files under
// Data/ and changed in memory only (nothing is written back).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Simplex.Common.Entities;

namespace Server
{
    internal class SensorStore
    {
        public string DatabaseName { get; set; }
        public List<SensorType> SensorTypes { get; set; }
        public List<ModuleRecord> ModulesAndSystems { get; set; }
        public List<Sensor> Sensors { get; set; }
        private readonly Dictionary<Guid, SensorPicture> _pictures = new Dictionary<Guid, SensorPicture>();

        /// <summary>A module or system with the sensor types it accepts.</summary>
        public class ModuleRecord
        {
            public string Name { get; set; }
            public List<string> SensorTypes { get; set; }
        }

        /// <summary>Reads sensors.json and the pictures, one file per sensor named by its id.</summary>
        public static SensorStore Load(string folder)
        {
            var store = JsonConvert.DeserializeObject<SensorStore>(File.ReadAllText(Path.Combine(folder, "sensors.json")));
            foreach (var file in Directory.GetFiles(Path.Combine(folder, "Pictures")))
            {
                store.SetPicture(new SensorPicture
                {
                    SensorId = Guid.Parse(Path.GetFileNameWithoutExtension(file)),
                    Picture = File.ReadAllBytes(file),
                    Name = Path.GetFileName(file),
                    Type = $"data:image/{Path.GetExtension(file).TrimStart('.')};base64,"
                }, null);
            }
            return store;
        }

        private Sensor Find(Guid id) => Sensors.FirstOrDefault(s => s.Id == id);

        /// <summary>For each asked sensor the modules and systems that accept its type.</summary>
        public IEnumerable<CompatibleModulesAndSystems> Compatible(IEnumerable<Guid> sensorIds) =>
            sensorIds.Distinct().Select(Find).Where(s => s != null).Select(s => new CompatibleModulesAndSystems
            {
                SensorId = s.Id,
                ModulesAndSystems = ModulesAndSystems.Where(m => m.SensorTypes.Contains(s.SensorType))
                    .Select(m => new ModuleAndSystem { Name = m.Name }).ToList()
            }).ToList();

        /// <summary>Writes the fields the mobile app edits; false when the sensor is unknown.</summary>
        public bool Update(Sensor sensor)
        {
            var stored = Find(sensor.Id);
            if (stored == null) return false;
            stored.SignalName = sensor.SignalName;
            stored.TestObjectCommentI = sensor.TestObjectCommentI;
            stored.TestObjectCommentII = sensor.TestObjectCommentII;
            stored.TestObjectCommentIII = sensor.TestObjectCommentIII;
            stored.Tags = sensor.Tags;
            stored.TagTEDS = sensor.TagTEDS;
            stored.UpdateDate = sensor.UpdateDate;
            return true;
        }

        public bool IsUnique(string signalName, Guid excludeSensorId) =>
            !Sensors.Any(s => s.Id != excludeSensorId && string.Equals(s.SignalName, signalName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The sensor's picture, or one without bytes when it has none.</summary>
        public SensorPicture Picture(Guid sensorId) =>
            _pictures.TryGetValue(sensorId, out var picture) ? picture : new SensorPicture { SensorId = sensorId };

        /// <summary>Stores the picture and makes it the sensor's preview; false when the sensor is unknown.</summary>
        public bool SetPicture(SensorPicture picture, DateTime? now)
        {
            var sensor = Find(picture.SensorId);
            if (sensor == null) return false;
            if (picture.Id == Guid.Empty) picture.Id = Guid.NewGuid();
            _pictures[sensor.Id] = picture;
            sensor.SensorPreviewPicture = picture.Type + Convert.ToBase64String(picture.Picture ?? new byte[0]);
            sensor.UpdateDate = now ?? sensor.UpdateDate;
            return true;
        }

        public void DeletePicture(Guid sensorId, DateTime now)
        {
            var sensor = Find(sensorId);
            if (sensor == null || !_pictures.Remove(sensorId)) return;
            sensor.SensorPreviewPicture = string.Empty;
            sensor.UpdateDate = now;
        }
    }
}
