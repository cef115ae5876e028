/*
 * Mutable generic pair and triple holders. VTriple extends VPair, so a triple can be passed where
 * a pair of its first two types is expected, though Third is not visible through that reference.
 */
namespace Tordara.Utility
{
	/// <summary>
	/// Pair definition.
	/// </summary>
	public class VPair<TFirst, TSecond>
	{
		public TFirst First {get; set;}
		public TSecond Second {get; set;}

		public VPair(TFirst first, TSecond second)
		{
			First = first;
			Second = second;
		}
	}

	/// <summary>
	/// Pair definition plus one.
	/// </summary>
	public class VTriple<TFirst, TSecond, TThird> :
		VPair<TFirst, TSecond>
	{
		public TThird Third {get; set;}

		public VTriple(TFirst first, TSecond second, TThird third) :
			base (first, second)
		{
			Third = third;
		}
	}
}
