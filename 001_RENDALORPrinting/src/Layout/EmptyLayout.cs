/*
 * Receipt layout with no elements, so construction styles nothing.
 */
using RENDALOR.Printing.Core;
namespace RENDALOR.Printing.Layout
{
	public class EmptyLayout : DocketLayout
	{
		public EmptyLayout() : base(new EmptyElementDictionary(), LayoutType.Receipt) { }

		protected override void Setup()
		{
			Elements.Clear();
		}
	}
}
