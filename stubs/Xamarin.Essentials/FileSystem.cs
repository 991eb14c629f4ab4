// Stand-in for Xamarin.Essentials.FileSystem: the app's private storage is the phone stand-in's storage folder.
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Android.StandIn.Phone.StorageFolder;
    }
}
