using System;
using System.Collections.Generic;

namespace Simplex.Common.Entities
{
    /// <summary>
    /// The modules and systems a sensor works with.
    /// </summary>
    public class CompatibleModulesAndSystems
    {
        public Guid SensorId { get; set; }
        public IEnumerable<ModuleAndSystem> ModulesAndSystems { get; set; }
    }
}
