// Stands in for the Senticode.Xamarin.Tools.Core library: app settings kept as an XML file in the app's private storage.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Unity;
using Xamarin.Essentials;

namespace Senticode.Xamarin.Tools.Core.Abstractions.Base
{
    public abstract class AppSettingsBase : INotifyPropertyChanged
    {
        private static readonly object FileLock = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        protected IUnityContainer Container => ServiceLocator.Container;

        /// <summary>The file: "&lt;settings type name&gt;.xml" (e.g. AppSettings.xml) in FileSystem.AppDataDirectory.</summary>
        private string FilePath => Path.Combine(FileSystem.AppDataDirectory, GetType().Name + ".xml");

        /// <summary>Copies the values of a loaded settings object onto this one.</summary>
        protected abstract bool ApplySettings(AppSettingsBase settings);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Task SaveAsync()
        {
            var path = FilePath;
            var serializer = new XmlSerializer(GetType());
            return Task.Run(() =>
            {
                lock (FileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var stream = File.Create(path))
                    {
                        serializer.Serialize(stream, this);
                    }
                }
            });
        }

        /// <summary>Reads the file into a new settings object and applies it; without a readable file nothing changes.</summary>
        public async Task LoadAsync()
        {
            var path = FilePath;
            var serializer = new XmlSerializer(GetType());
            var loaded = await Task.Run(() =>
            {
                lock (FileLock)
                {
                    if (!File.Exists(path))
                    {
                        return null;
                    }

                    try
                    {
                        using (var stream = File.OpenRead(path))
                        {
                            return (AppSettingsBase)serializer.Deserialize(stream);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        return null;
                    }
                }
            });
            if (loaded != null)
            {
                ApplySettings(loaded);
            }
        }
    }

    public abstract class AppCommandsBase<TSettings>
    {
        /// <summary>Registers the command types at once, so the command properties can resolve them.</summary>
        protected AppCommandsBase(IUnityContainer container)
        {
            Container = container;
            RegisterTypes(container);
        }

        protected IUnityContainer Container { get; }

        public abstract void RegisterTypes(IUnityContainer container);
    }
}
