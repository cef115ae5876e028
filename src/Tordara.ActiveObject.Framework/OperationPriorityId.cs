/*
 * Priority values run from -1 for JustNow through 0 for Highest to 4 for Lowest.
 */
namespace Tordara.ActiveObject.Framework
{
    public enum OperationPriorityId : int
    {
        JustNow = -1,
        Highest = 0,
        Higher,
        Normal,
        Lower,
        Lowest
    };
}
