// The one start (stands in for the phone's home screen and its user): launches the app's launcher activity as the
// home screen does, keeps the phone's UI thread running, and turns lines on standard input into the device's events
// and the user's eyes and finger on its screen (Screen.cs).
// End of input: the user leaves the app (pause, stop: its settings are saved) and the phone is put away.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages;
using ZXing;
using ZXing.Common;

namespace Launcher
{
    public static class Program
    {
        private const string Help = "events: back | home | launch | tag <text> | tagid <hex> | apptag [text] | code [text] | answer <button> | photo <path> | gallery <path> | notification <id> | sleep <ms>"
            + "; screen: screen | tap <#n|text> | doubletap <#n|text> | longpress <#n|text> | type <#n|placeholder> = <text> | done <#n|text> | pull <#n|text> | menu";

        public static int Main(string[] args)
        {
            var i = Array.IndexOf(args, "--storage");
            var storage = i >= 0 && i + 1 < args.Length ? args[i + 1] : Phone.StorageFolder;
            Phone.ProcessKilled += () => Environment.Exit(0);
            Console.Error.WriteLine($"storage {Path.GetFullPath(storage)}; {Help}");
            Launch(storage);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                try
                {
                    Send(line).Wait();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.GetBaseException().Message);
                }
            }
            Phone.Home().Wait();
            Phone.Settle().Wait();
            return 0;
        }

        /// <summary>Starts the app as the home screen does (a running one is ended first) with its private storage
        /// in the given folder; returns the activity in front once Home shows, or after the timeout.</summary>
        public static Activity Launch(string storageFolder, int timeoutMs = 30000)
        {
            var ended = Xamarin.Forms.Application.Current;
            if (ended != null && !Phone.Killed) Phone.OnUi(() => Android.OS.Process.KillProcess(Android.OS.Process.MyPid())).Wait();
            Phone.StorageFolder = storageFolder;
            Directory.CreateDirectory(storageFolder);
            TapIcon();
            Phone.WaitFor(() => Xamarin.Forms.Application.Current != ended && Xamarin.Forms.Application.Current?.MainPage is MainPage { Detail: Xamarin.Forms.NavigationPage { CurrentPage: HomePage { BindingContext: HomeViewModel } } }
                && Phone.ForegroundActivity is Simplex.Mobile.Android.MainActivity, timeoutMs).Wait();
            Phone.Settle(2000).Wait();
            return Phone.ForegroundActivity;
        }

        /// <summary>One device event, as a line of the launcher's input (see <see cref="Help"/>).</summary>
        public static async Task Send(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0].ToLowerInvariant())
            {
                case "": return;
                case "back": await Phone.Back(); break;
                case "home": await Phone.Home(); break;
                case "launch": TapIcon(); break;
                case "tag": Phone.HoldTag(new HeldTag { Id = IdOf(arg), TextRecords = new[] { arg } }); break;
                case "tagid": Phone.HoldTag(new HeldTag { Id = Convert.FromHexString(arg) }); break;
                case "apptag": Phone.HoldTag(new HeldTag { Id = IdOf(arg), MimeType = "application/" + Application.Context.PackageName, TextRecords = arg.Length > 0 ? new[] { arg } : Array.Empty<string>() }); break;
                case "code": Phone.ShowToCamera(arg.Length > 0 ? QrCode(arg) : null); break;
                case "answer": if (!Phone.Answer(arg)) Phone.Answers.Enqueue(arg); break;
                case "photo": Phone.CameraPhotoPath = arg.Length > 0 ? arg : null; break;
                case "gallery": Phone.GalleryPhotoPath = arg.Length > 0 ? arg : null; break;
                case "notification": await Phone.TapNotification(int.Parse(arg)); break;
                case "sleep": await Task.Delay(int.Parse(arg)); break;
                case "screen": case "tap": case "doubletap": case "longpress": case "type": case "done": case "pull": case "menu":
                    await Phone.OnUi(() => Screen.Act(parts[0].ToLowerInvariant(), arg)); break;
                default: Console.Error.WriteLine(Help); return;
            }
            await Phone.Settle(2000);
        }

        /// <summary>The user taps the app's icon: the home screen starts the app's launcher activity.</summary>
        private static void TapIcon()
        {
            var app = typeof(Simplex.Mobile.Android.MainActivity).Assembly;
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Application.Context, launcher) { Action = Intent.ActionMain }.AddCategory(Intent.CategoryLauncher);
            Application.Context.StartActivity(intent);
        }

        /// <summary>A tag's 7-byte id (NXP maker byte first), the same for the same text.</summary>
        private static byte[] IdOf(string text) => new byte[] { 4 }.Concat(SHA1.HashData(Encoding.UTF8.GetBytes(text)).Take(6)).ToArray();

        /// <summary>What the camera sees when a QR code is held before it: the code on white, in grey levels.</summary>
        private static CameraFrame QrCode(string text)
        {
            var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240, Margin = 2 } };
            var pixels = writer.Write(text);
            var gray = new byte[pixels.Width * pixels.Height];
            for (var p = 0; p < gray.Length; p++) gray[p] = pixels.Pixels[p * 4];
            return new CameraFrame { Width = pixels.Width, Height = pixels.Height, Gray = gray };
        }
    }
}
