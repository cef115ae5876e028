/*
 * Operation queue with a replaceable sort strategy, start and stop control, and an event for each
 * processed operation.
 */
using System;

namespace Tordara.ActiveObject.Framework
{
    public interface IDispatcher : IDisposable
    {
        void Dispatch(IOperation operation);
        void SetStrategy(IQueueSortStrategy strategy);
        void Stop();
        void Start();
        event ProcessOperationHandler WhenOperationProcessed;
    }
}
