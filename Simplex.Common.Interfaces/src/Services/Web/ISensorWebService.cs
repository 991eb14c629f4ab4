/*
 * Web contract for sensors: full and id-only listings, changed ids, batch fetch by ids, updates,
 * picture fetch, upload and delete, signal-name uniqueness checks, sensor types and compatible
 * module names. Every call returns an IResult, and most take an optional cancellation token. The
 * three listing calls also accept an optional Progress<int> reporter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Models.Sensor;

namespace Simplex.Common.Interfaces.Services.Web
{
	public interface ISensorWebService
	{
		Task<IResult<IEnumerable<ISensor>>> GetAllAsync(Progress<int> progress = null, CancellationToken cancellationToken = default);

		Task<IResult<IEnumerable<Guid>>> GetAllIdsAsync(Progress<int> progress = null, CancellationToken cancellationToken = default);

		/// <summary>
		/// Returns only ids, which a caller can pass to GetSensorsAsync to load the full sensors.
		/// </summary>
		Task<IResult<IEnumerable<Guid>>> GetUpdatedIdsAsync(CancellationToken cancellationToken = default);

		Task<IResult<IEnumerable<ISensor>>> GetSensorsAsync(IEnumerable<Guid> ids, Progress<int> progress = null, CancellationToken cancellationToken = default);

		Task<IResult<bool>> UpdateSensorAsync(ISensor sensor, CancellationToken cancellationToken = default);

		Task<IResult<ISensorPicture>> GetSensorLargePicture(Guid sensorId, CancellationToken cancellationToken = default);

		/// <summary>
		/// A separate mobile variant of the large picture fetch that returns the same picture
		/// contract.
		/// </summary>
		Task<IResult<ISensorPicture>> GetSensorLargePictureMobile(Guid sensorId, CancellationToken cancellationToken = default);

		Task<IResult<bool>> DeleteSensorPicture(Guid sensorId, CancellationToken cancellationToken = default);

		Task<IResult<bool>> UploadSensorPictureMobile(ISensorPicture sensorPicture, CancellationToken cancellationToken = default);

		/// <summary>
		/// The sensor id to exclude is passed as a string, not a Guid, and defaults to empty; the
		/// boolean in the result carries the answer.
		/// </summary>
		Task<IResult<bool>> CheckUniqueSignalName(string signalName, string excludeSensorId = "", CancellationToken cancellationToken = default);

		Task<IResult<IEnumerable<ISensorType>>> GetAllSensorTypesAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Maps each requested sensor id to product names of compatible modules. Unlike the other
		/// calls here, it takes no cancellation token and no progress reporter.
		/// </summary>
		Task<IResult<Dictionary<Guid, IEnumerable<string>>>> GetCompatibleModuleProductNames(IEnumerable<Guid> sensorIds);
	}
}
