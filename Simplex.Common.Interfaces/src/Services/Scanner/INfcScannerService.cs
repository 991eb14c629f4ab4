/*
 * NFC scanning contracts. A scanner reports NFC availability and raises an iOS cancel event. An
 * activation switch raises events when it activates or deactivates. A data channel passes
 * transmitted NFC strings to subscribers of DataTransmitted.
 */
using System;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Scanner
{
	public enum NfcStatus { Unsupported, Disabled, Available }

	public interface INfcScannerService : IScannerService
	{
		NfcStatus CheckNfcAvailability();

		public event EventHandler<EventArgs> IOSCancelled;
	}

	public interface INfcActivationService
	{
		public event EventHandler Activated;

		public event EventHandler Deactivated;

		void Activate();

		void Deactivate();
	}

	public interface INfcDataService
	{
		public event EventHandler<string> DataTransmitted;

		void TransmitNfcData(string nfcData);
	}
}
