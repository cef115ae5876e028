/*
 * States of a future, stored in one byte; Pending is zero, the default.
 */
namespace Tordara.ActiveObject.Framework
{
    public enum FutureStateId : byte
    {
        Pending = 0,
        Succeeded,
        Failed,
        Canceled
    };
}
