/*
 * Sorts a dispatcher's queued operations and reports a highest id value for that ordering.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tordara.ActiveObject.Framework
{
    public interface IQueueSortStrategy
    {
        IOrderedEnumerable<IOperation> GetSortedList(List<IOperation> defaultQueue);

        long GetHighestId();
    }
}
