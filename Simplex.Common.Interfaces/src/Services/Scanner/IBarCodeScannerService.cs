/*
 * Barcode scanner service that also exposes its view, typed as TView.
 */
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Scanner
{
	public interface IBarCodeScannerService<TView> : IScannerService where TView : class
	{
		TView View { get; }
	}
}
