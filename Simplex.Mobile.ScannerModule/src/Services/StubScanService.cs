/*
 * Imitates a scanner with no device behind it. Each StartScanAsync call waits two seconds and then
 * raises Recognized once with a newly generated GUID string, and StopScanAsync completes without
 * doing anything else.
 */
using System;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Scanner;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.ScannerModule.Services
{
    internal class StubScanService : ServiceBase, IScannerService
    {
        public event EventHandler<ScannerEventArgs> Recognized;

        public async Task StartScanAsync()
        {
            await Task.Delay(2000);
            Recognized?.Invoke(this, new ScannerEventArgs(Guid.NewGuid().ToString()));
        }

        public async Task StopScanAsync()
        {
            await Task.Delay(0);
        }
    }
}
