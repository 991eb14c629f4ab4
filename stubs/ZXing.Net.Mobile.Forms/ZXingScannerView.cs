// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerView: while scanning and analysing, each frame the phone's
// camera sees is decoded with ZXing.Net and a found code is raised through OnScanResult (on a worker thread).
using System;
using System.Threading.Tasks;
using global::Android.StandIn;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        private readonly object _gate = new object();
        private bool _isScanning;
        private bool _isAnalyzing;
        private DateTime _lastResult = DateTime.MinValue;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (_isScanning == value) return;
                _isScanning = value;
                if (value) Phone.CameraChanged += Analyse;
                else Phone.CameraChanged -= Analyse;
                Analyse(Phone.Camera);
            }
        }

        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                if (_isAnalyzing == value) return;
                _isAnalyzing = value;
                Analyse(Phone.Camera);
            }
        }

        private void Analyse(CameraFrame frame)
        {
            if (frame == null || !IsScanning || !IsAnalyzing) return;
            Task.Run(async () =>
            {
                await Task.Delay(Options.DelayBetweenAnalyzingFrames);
                if (frame != Phone.Camera || !IsScanning || !IsAnalyzing) return;
                var source = new RGBLuminanceSource(frame.Gray, frame.Width, frame.Height, RGBLuminanceSource.BitmapFormat.Gray8);
                // Only the two delays in Options are used; its formats and hints are ignored here,
                // whereas ZXing.Net.Mobile hands them to its reader.
                var result = new BarcodeReaderGeneric().Decode(source);
                if (result == null) return;
                lock (_gate)
                {
                    if ((DateTime.UtcNow - _lastResult).TotalMilliseconds < Options.DelayBetweenContinuousScans) return;
                    _lastResult = DateTime.UtcNow;
                }
                OnScanResult?.Invoke(result);
            });
        }
    }
}
