/*
 * Service contract for a sensor data source scheduler that starts and stops asynchronously.
 */
using Senticode.Base.Interfaces;
using System.Threading.Tasks;

namespace Simplex.Common.Interfaces.Services.Data
{
	public interface ISensorDataSourceScheduler : IService
	{
		public Task StartAsync();

		public Task StopAsync();
	}
}
