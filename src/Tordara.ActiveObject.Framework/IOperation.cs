/*
 * Unit of work a dispatcher queues: id, scope, priority, a guard check, execution and failure
 * notice.
 */
using System;

namespace Tordara.ActiveObject.Framework
{
    public interface IOperation
    {
        long Id { get; set; }
        Guid ScopeId { get; set; }
        int Priority { get; }
        void Failed(Exception exception);
        bool AllowInvoke();
        void Invoke();
    }
}
