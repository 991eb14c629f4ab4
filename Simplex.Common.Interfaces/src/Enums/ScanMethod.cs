/*
 * Two scan methods, RFID and barcode, fixed to the values 0 and 1.
 */
namespace Simplex.Common.Interfaces.Enums
{
	public enum ScanMethod
	{
		Rfid = 0,
		Barcode = 1
	}
}
