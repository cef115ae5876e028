/*
 * Future that calls an Action<TReturnValue> whenever it finishes, whether succeeded, failed or
 * canceled. Each path changes the state under the write lock, releases it, and only then calls
 * CallCallBack, so the callback may read this future's properties without re-entering the
 * no-recursion lock.
 */
using System;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class FutureCallback<TReturnValue> : Future<TReturnValue>
    {        
        public Action<TReturnValue> CallBack { get; set; }

        public override TReturnValue Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                //callback if value has been set and callback is not null
                _lock.EnterWriteLock();
                try
                {
                    Assertion.DEBUG_CONDITION(_state == FutureStateId.Pending,
                        "Future<TCallback>.Value._state");
                    Assertion.DEBUG_CONDITION(_hasValue == false,
                        "Future<TCallback>.Value._hasValue");
                    _value = value;
                    _hasValue = true;
                    _state = FutureStateId.Succeeded;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
                CallCallBack(true);
            }
        }
        
        public override void SetError(Exception exception)
        {
            _lock.EnterWriteLock();
            try
            {
                Assertion.DEBUG_CONDITION(_state == FutureStateId.Pending,
                    "Future<TCallback>.SetError._state");
                Assertion.DEBUG_CONDITION(_hasValue == false,
                    "Future<TCallback>.SetError._hasValue");
                _error = exception;
                _state = FutureStateId.Failed;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            //callback if callback not null
            CallCallBack(true);            
        }

        public override void SetCancel()
        {
            // Future.SetCancel changes the state; the callback runs after that lock is released.
            base.SetCancel();
            //callback if callback not null
            CallCallBack(true);            
        }

        protected virtual void CallCallBack(bool safe)
        {
            Assertion.DEBUG_NOTNULL(CallBack, "FutureCallback.CallCallBack");
            if (CallBack != null)
            {
                try
                {
                    // Runs without the lock and receives _value, which is still
                    // default(TReturnValue) after SetError or SetCancel.
                    CallBack(_value);
                }
                catch
                {
                    // Calls in FutureCallback and FutureManual pass true, so callback exceptions
                    // are dropped and never reach the code completing the future, such as the
                    // scheduler's worker.
                    if (!safe)
                        throw;
                }
            }
        }
    }
}
