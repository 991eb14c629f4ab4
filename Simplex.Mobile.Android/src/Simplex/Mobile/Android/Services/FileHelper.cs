using System.IO;
using Simplex.Common.Interfaces.Services.Core;
using Xamarin.Essentials;

namespace Simplex.Mobile.Android.Services
{
    /// <summary>
    /// Files in the app's private storage: the local databases and the settings.
    /// </summary>
    class FileHelper : IFileHelper
    {
        public string GetDatabasePath(string filename)
        {
            return Path.Combine(FileSystem.AppDataDirectory, filename);
        }

        public string GetAppSettingsPath()
        {
            return FileSystem.AppDataDirectory;
        }
    }
}
