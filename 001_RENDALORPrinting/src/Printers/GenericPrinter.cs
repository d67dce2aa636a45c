/*
 * Declares GenericPrinter, a public class with no members.
 */
namespace RENDALOR.Printing.Printers
{
	public class GenericPrinter
	{
	}
}
