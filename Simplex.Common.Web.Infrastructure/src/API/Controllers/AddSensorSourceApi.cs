using System;

namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    /// <summary>
    /// Work with add sensor source helper.
    /// </summary>
    public class AddSensorSourceApi
    {
        /// <summary>
        /// Returns full path for the action - GetSensorPicture.
        /// </summary>
        public string GetSensorPicture(string sensorId) => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(GetSensorPicture)}?{nameof(sensorId)}={sensorId}";
        
        /// <summary>
        /// Returns full path for the action - GetSensorPictureMobile.
        /// </summary>
        public string GetSensorPictureMobile(string sensorId) => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(GetSensorPictureMobile)}?{nameof(sensorId)}={sensorId}";
        
        /// <summary>
        /// Returns full path for the action - DeleteSensorPicture.
        /// </summary>
        public string DeleteSensorPicture(string sensorId) => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(DeleteSensorPicture)}?{nameof(sensorId)}={sensorId}";
        
        /// <summary>
        /// Returns full path for the action - UploadSensorPicture.
        /// </summary>
        public string UploadSensorPicture() => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(UploadSensorPicture)}";
        
        /// <summary>
        /// Returns full path for the action - UploadSensorPictureMobile.
        /// </summary>
        public string UploadSensorPictureMobile() => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(UploadSensorPictureMobile)}";
        
        /// <summary>
        /// Returns full path for the action - CheckUniqueSignalName.
        /// </summary>
        public string CheckUniqueSignalName(string signalName, string excludeSensorId) => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(CheckUniqueSignalName)}?{nameof(signalName)}={Uri.EscapeDataString(signalName ?? string.Empty)}&{nameof(excludeSensorId)}={Uri.EscapeDataString(excludeSensorId ?? string.Empty)}";
        
        /// <summary>
        /// Returns full path for the action - GetAllSensorTypes.
        /// </summary>
        public string GetAllSensorTypes() => $"/sensors/api/{nameof(AddSensorSourceApi)}/{nameof(GetAllSensorTypes)}";
    }
}
