/*
 * Exposes a root local storage path and maps a given path through GetPath.
 */
namespace Simplex.Common.Interfaces.Services.Config
{
    public interface ILocalStorageConfig
    {
        public string RootLocalStoragePath { get; }

        public string GetPath(string path);
    }
}
