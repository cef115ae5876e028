/*
 * Computes a future's state on demand; FutureAny assigns its Any rule.
 */
namespace Tordara.ActiveObject.Framework
{
    public delegate FutureStateId GetStateDelegate();
}
