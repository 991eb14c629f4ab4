/*
 * Reads NFC tags through the cross-platform NFC plugin and turns each read into a Recognized event
 * that carries one string. The constructor registers the service as the container's instance and
 * subscribes to NFC status changes. StartScanAsync attaches the message and iOS cancellation
 * handlers and then queues StartListening on the main thread. StopScanAsync queues StopListening
 * and detaches those handlers, and CheckNfcAvailability lets callers check the device before
 * starting.
 */
using System;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Scanner;
using Unity;
using Xamarin.Forms;
using Plugin.NFC;

namespace Simplex.Mobile.ScannerModule.Services
{
    internal class NfcScannerService : ServiceBase, INfcScannerService
    {
        private readonly IUnityContainer _container;

        public NfcScannerService(IUnityContainer container)
        {
            // Registering this object means later resolutions of the interface return this same
            // instance.
            _container = container.RegisterInstance((INfcScannerService)this);
            CrossNFC.Current.OnNfcStatusChanged += CurrentOnOnNfcStatusChanged;
        }

        private void CurrentOnOnNfcStatusChanged(bool isEnabled)
        {
        }

        public override IResult Release() => base.Release(async () =>
        {
            await StopScanAsync();
        });

        public event EventHandler<ScannerEventArgs> Recognized;
        public event EventHandler<EventArgs> IOSCancelled;
        /// <summary>
        /// Returns Available only when the plugin reports NFC as supported, available and enabled;
        /// in every other case it returns Unsupported or Disabled.
        /// </summary>
        public NfcStatus CheckNfcAvailability()
        {
            // Availability is checked first, so a device whose NFC is both unavailable and
            // disabled reports Unsupported rather than Disabled.
            if (CrossNFC.IsSupported)
            {
                if (!CrossNFC.Current.IsAvailable)
                {
                    return NfcStatus.Unsupported;
                }

                if (!CrossNFC.Current.IsEnabled)
                {
                    return NfcStatus.Disabled;
                }

                return NfcStatus.Available;
            }

            return NfcStatus.Unsupported;
            
        }

        public async Task StartScanAsync()
        {
            CrossNFC.Current.OnMessageReceived += OnScanResult;
            CrossNFC.Current.OniOSReadingSessionCancelled += OniOSReadingSessionCancelled;
            // StartListening is queued on the main thread and not awaited, so the returned task
            // completes before listening has begun, and any exception it throws is discarded.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    CrossNFC.Current.StartListening();
                }
                catch (Exception e)
                {
                    
                }
            });

            await Task.CompletedTask;
        }

        private void OniOSReadingSessionCancelled(object sender, EventArgs e)
        {
            IOSCancelled?.Invoke(sender, e);
        }

        public async Task StopScanAsync()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    CrossNFC.Current.StopListening();
                }
                catch (Exception e)
                {
                    
                }
            });

            // The handlers are removed immediately, while StopListening may still be waiting to
            // run on the main thread.
            CrossNFC.Current.OnMessageReceived -= OnScanResult;
            CrossNFC.Current.OniOSReadingSessionCancelled -= OniOSReadingSessionCancelled;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Reduces a tag read to one string: a fixed notice for a missing or unsupported tag, the
        /// serial number or "Empty tag" for an empty tag, and otherwise the message of the first
        /// record.
        /// </summary>
        private void OnScanResult(ITagInfo tagInfo)
        {
            if (tagInfo == null)
            {
                Recognized?.Invoke(this, new ScannerEventArgs("No tag found"));
                return;
            }

            // Is there any cached NDEF data on this ITag accessable
            // and was a message supplied and successfully parsed into NFCNdefMessage.
            if (!tagInfo.IsSupported)
            {
                Recognized?.Invoke(this, new ScannerEventArgs("Unsupported tag (app)"));
                return;
            }

            if (tagInfo.IsEmpty)
            {
                var msg = "Empty tag"; 

                // For example, an empty tag with serial number "04A2" raises "04A2", and an empty
                // tag whose serial is null or empty raises "Empty tag".
                if (!string.IsNullOrEmpty(tagInfo.SerialNumber))
                {
                    msg = tagInfo.SerialNumber;
                }

                Recognized?.Invoke(this, new ScannerEventArgs(msg));
                return;
            }

            var message = GetMessage(tagInfo.Records[0]);
            Recognized?.Invoke(this, new ScannerEventArgs(message));
        }

        private string GetMessage(Plugin.NFC.NFCNdefRecord record)
        {
            return record.Message;
        }
    }
}
