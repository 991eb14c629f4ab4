/*
 * Immutable event data holding one title string, set once in the constructor and read through a
 * get-only property.
 */
using Simplex.Common.Interfaces.Services.Scanner;

namespace Simplex.Common.Interfaces.Services.Scanner
{
	public class ScannerEventArgs
	{
		public ScannerEventArgs(string title)
		{
			Title = title;
		}

		public string Title { get; }
	}
}
