/*
 * Base for proxies: Dispatch hands an operation to a dispatcher and gives back the caller's future
 * at once, before the operation has run.
 */
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class ActiveObjectProxyBase
    {
        protected Future<TReturnValue> Dispatch<TReturnValue>(IDispatcher dispatcher, Future<TReturnValue> future, IOperation operation)
        {
            Assertion.DEBUG_NOTNULL(dispatcher, "ServantActiveObjectProxy._Execute.dispatcher");
            Assertion.ALWAYS_NOTNULL(future, "ServantActiveObjectProxy._Execute.future");
            Assertion.ALWAYS_NOTNULL(operation, "ServantActiveObjectProxy._Execute.operation");
            // The future is completed later, when the dispatcher runs the operation.
            dispatcher.Dispatch(operation);
            return future;
        }       
    }
}
