namespace Simplex.Common.Interfaces.Services.Core
{
	/// <summary>
	/// Provides methods for privatecreated and other files.
	/// </summary>
	public interface IFileHelper
	{
		string GetDatabasePath(string filename);

		string GetAppSettingsPath();
	}
}
