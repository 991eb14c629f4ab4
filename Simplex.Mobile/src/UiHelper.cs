/*
 * Restarts the sensor data source scheduler resolved from DependencyService and awaits StartAsync.
 */
using System.Threading.Tasks;
using Simplex.Common.Interfaces.Services.Data;
using Xamarin.Forms;


namespace Simplex.Mobile
{
    public static class UiHelper
    {
        public static async Task RestartSchedulerData()
        {
            await DependencyService.Resolve<ISensorDataSourceScheduler>().StartAsync();
        }
    }
}
