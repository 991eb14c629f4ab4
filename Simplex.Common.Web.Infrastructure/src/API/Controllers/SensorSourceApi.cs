using System;
using Simplex.Common.Web.Infrastructure.Extensions;

namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    /// <summary>
    /// Work with sensor source.
    /// </summary>
    public class SensorSourceApi
    {
        /// <summary>
        /// Returns full path for the action - GetAll.
        /// </summary>
        public string GetAll() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(GetAll)}";

        /// <summary>
        /// Returns full path for the action - GetAllIds.
        /// </summary>
        public string GetAllIds() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(GetAllIds)}";
		
        /// <summary>
        /// Returns full path for the action - GetNewIds/{lastUpdateData}.
        /// </summary>
        public string GetNewIds(DateTime lastUpdateData) => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(GetNewIds)}/{lastUpdateData.ToHttpRequestString()}";

        /// <summary>
        /// Returns full path for the action - GetSensors.
        /// </summary>
        public string GetSensors() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(GetSensors)}";
        
        /// <summary>
        /// Returns full path for the action - UpdateSensor.
        /// </summary>
        public string UpdateSensor() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(UpdateSensor)}";
        
        /// <summary>
        /// Returns full path for the action - DeleteSensor.
        /// </summary>
        public string DeleteSensor() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(DeleteSensor)}";

        /// <summary>
        /// Returns full path for the action - MarkSensorsToRemove.
        /// </summary>
        public string MarkSensorsToRemove() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(MarkSensorsToRemove)}";

        /// <summary>
        /// Returns full path for the action - DeleteMarkedSensors.
        /// </summary>
        public string DeleteMarkedSensors() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(DeleteMarkedSensors)}";

		/// <summary>
		/// Returns full path for the action - RestoreMarkedSensors.
		/// </summary>
		public string RestoreMarkedSensors() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(RestoreMarkedSensors)}";

		/// <summary>
		/// Returns full path for the action - AddSensors.
		/// </summary>
		public string AddSensors() => $"/sensors/api/{nameof(SensorSourceApi)}/{nameof(AddSensors)}";		
    }
}
