/*
 * Common scanner contract: start and stop scanning asynchronously, and raise Recognized with
 * ScannerEventArgs carrying a title.
 */
using System;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Scanner
{
	public interface IScannerService : IService
	{
		Task StartScanAsync();

		Task StopScanAsync();

		public event EventHandler<ScannerEventArgs> Recognized;
	}
}
