/*
 * Holds six named 13-digit barcode strings as compile-time constants.
 */
namespace Scan.Domain.Constants;
internal class BarcodeConstants
{
	public const string Mash1202 = "2160000000474";
	public const string Mash1204 = "2160000000030";
	public const string Ved1302 = "2160000000016";
	public const string Ved1303 = "2160000000634";
	public const string Mash18_1 = "2160000010039";
	public const string Mash18_2 = "2160000020038";
}
