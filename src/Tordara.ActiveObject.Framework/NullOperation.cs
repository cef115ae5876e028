/*
 * Operation<int> with priority -1, the JustNow value, constructible only inside this assembly.
 */
namespace Tordara.ActiveObject.Framework
{
	public class NullOperation : Operation<int>
	{
		internal NullOperation()
		{
			_priority = -1;
		}
	}
}
