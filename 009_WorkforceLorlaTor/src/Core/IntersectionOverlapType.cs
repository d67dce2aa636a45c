/*
 * Overlap kinds: None is 0, then Start, End and Full take 1–3 implicitly.
 */
#pragma warning disable 1591

namespace Workforce.LorlaTor.Core
{
	public enum IntersectionOverlapType
	{
		None = 0,
		Start,
		End,
		Full,
	} 
}
