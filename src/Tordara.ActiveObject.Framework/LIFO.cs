/*
 * Sorts queued operations by ascending Id and reports long.MinValue as its highest id. OrderBy is
 * stable, so operations with equal ids keep their queue order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tordara.ActiveObject.Framework
{
    public class LIFO : IQueueSortStrategy
    {
        public IOrderedEnumerable<IOperation> GetSortedList(List<IOperation> defaultQueue)
        {
            return defaultQueue.OrderBy(z => z.Id);
        }

        public long GetHighestId()
        {
            return long.MinValue;
        }
    }
}
