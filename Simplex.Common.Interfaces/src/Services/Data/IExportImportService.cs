/*
 * Writes a config of type T to a path and reads one back from a path.
 */
namespace Simplex.Common.Interfaces.Services.Data
{
	public interface IExportImportService<T>
	{
		void Export(string path, T config);

		T Import(string path);
	}
}
