using System;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class Future<TReturnValue> : Future
    {        
        protected TReturnValue _value;

        /// <summary>
        /// Set together with _value under the write lock. It tells a stored default value apart
        /// from no value at all.
        /// </summary>
        protected bool _hasValue;

        /// <summary>
        /// Check if the Future has a value.
        /// </summary>
        public virtual bool HasValue
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _hasValue;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Gets the Value of the Future.
        /// </summary>
        public virtual TReturnValue Value
        {
            // Failed and Canceled futures are rejected with OperationFailedException instead of
            // returning a default value.
            get
            {
                //note: this method will block the caller until the value is ready or the future is cancelled
                //      or failed. use with care.
                Wait();
                Assertion.ALWAYS_CONDITION(_state == FutureStateId.Succeeded, 
                    "Future<T>.Value.get._state", new OperationFailedException());
                _lock.EnterReadLock();
                try
                {                    
                    return _value;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
            // Value, _hasValue and Succeeded are written under one write lock, so readers never
            // see a value without the state.
            set
            {
                _lock.EnterWriteLock();
                try
                {
                    Assertion.DEBUG_CONDITION(_state == FutureStateId.Pending,
                        "Future<T>.Value.set._state");
                    Assertion.DEBUG_CONDITION(_hasValue == false,
                        "Future<T>.Value.set._hasValue");
                    _value = value;
                    _hasValue = true;
                    _state = FutureStateId.Succeeded;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// This method will be called by the undelying Active Object to set the Error Message.
        /// The name was chosen just to mimic Set methods for Future Value.        
        ///	</summary>
        /// <param name="exception"></param>
        public override void SetError(Exception exception)
        {            
            // Unlike the base class, a null exception is checked in every build.
            Assertion.ALWAYS_NOTNULL(exception, "Future<T>.SetError.exception");
            _lock.EnterWriteLock();
            try
            {
                Assertion.DEBUG_CONDITION(_state == FutureStateId.Pending,
                    "Future<T>.SetError._state");
                Assertion.DEBUG_CONDITION(_hasValue == false,
                    "Future<T>.SetError._hasValue");
                _error = exception;
                _state = FutureStateId.Failed;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }   

        /// <summary>
        /// The combined future carries no value. Read the values from the operands.
        /// </summary>
        public static Future operator |(Future<TReturnValue> leftFuture, Future<TReturnValue> rightFuture)
        {
            return new FutureAny(leftFuture, rightFuture);
        }

        public static Future operator &(Future<TReturnValue> leftFuture, Future<TReturnValue> rightFuture)
        {
            return new FutureAll(leftFuture, rightFuture);
        }
    }
}
