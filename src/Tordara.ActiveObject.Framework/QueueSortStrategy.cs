/*
 * Two orderings the scheduler uses to decide which queued operation's guard is tried first.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Tordara.ActiveObject.Framework
{
    public class PriorityAndLIFO : IQueueSortStrategy
    {        
        public IOrderedEnumerable<IOperation> GetSortedList(List<IOperation> defaultQueue)
        {
            // Lowest Priority first, then lowest Id, so among equal priorities the earliest
            // dispatch comes first.
            return defaultQueue.OrderBy(z => z.Priority).ThenBy(z => z.Id);
        }

        public long GetHighestId()
        {
            return Int64.MinValue;
        }
    }

    public class FIFO : IQueueSortStrategy
    {       
        public IOrderedEnumerable<IOperation> GetSortedList(List<IOperation> defaultQueue)
        {
            // Highest Id first, so the newest dispatch comes first; Priority is ignored.
            return defaultQueue.OrderByDescending(z => z.Id);
        }

        public long GetHighestId()
        {
            return Int64.MaxValue;
        }
    }
}
