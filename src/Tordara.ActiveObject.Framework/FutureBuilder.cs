/*
 * Creates a future of the given concrete type through its parameterless constructor and attaches a
 * callback when one is given. A callback therefore requires a FutureCallback type.
 */
using System;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class FutureBuilder
    {
        private FutureBuilder()
        { }

        public static Future<TReturnValue> Build<TReturnValue>(Type futureType, Action<TReturnValue> doneCallback)
        {
            Assertion.ALWAYS_NOTNULL(futureType, "Build.futureType");
            // The as-cast gives null for a type that is not a Future<TReturnValue>; only a debug
            // assertion checks this.
            var future = Activator.CreateInstance(futureType) as Future<TReturnValue>;
            Assertion.DEBUG_NOTNULL(future, "Build.future");
            if (doneCallback != null)
            {
                var callbackFuture = future as FutureCallback<TReturnValue>;
                Assertion.DEBUG_NOTNULL(callbackFuture, "Build.callbackFuture");
                callbackFuture.CallBack = doneCallback;
            }
            return future;
        }
    }
}
