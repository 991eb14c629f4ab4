/*
 * Passes each string handed to TransmitNfcData straight to DataTransmitted subscribers; with none
 * subscribed, the data is dropped.
 */
namespace Simplex.Mobile.Services.Scanner
{
    using System;
    using Simplex.Common.Interfaces.Services.Scanner;

    internal class NfcDataService : INfcDataService
    {
        public event EventHandler<string> DataTransmitted;

        public void TransmitNfcData(string nfcData)
        {
            DataTransmitted?.Invoke(this, nfcData);
        }
    }
}
