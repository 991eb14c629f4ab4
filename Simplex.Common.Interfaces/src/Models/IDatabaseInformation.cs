/*
 * Contract for a database name, hidden columns and last delete time, all held as strings.
 */
namespace Simplex.Common.Interfaces.Models
{
	public interface IDatabaseInformation
	{
		public string DatabaseName { get; set; }

		public string HiddenColumns { get; set; }

		public string LastDeleteDateTime { get; set; }
	}
}
