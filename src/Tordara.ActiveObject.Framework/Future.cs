/*
 * Result holder shared by the worker that completes an operation and the threads that read it. A
 * ReaderWriterLockSlim guards state, error and Guid id; readers take the read lock and setters the
 * write lock. The state starts Pending and moves to Failed or Canceled here, while Future<T> sets
 * Succeeded. Wait and TryWait poll the state, and the | and & operators combine two futures into a
 * group whose state is computed from both on each read.
 */
using System;
using Tordara.Utility;
using System.Threading;
namespace Tordara.ActiveObject.Framework
{
    /// <summary>
	///  A Future is a result candidate.  Since we are using a non-blocking invocation model, a future can not return the
    ///	 actual result, but a future still is able to carry the actual result once it is available, so we refer to a Future
    ///	 as a "result candidate".	
    /// </summary>
    public class Future
    {
        /// <summary>
        /// Created with the default no-recursion policy, so no thread may take it again while
        /// already holding it.
        /// </summary>
        protected ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        protected FutureStateId _state = FutureStateId.Pending;

        protected Exception _error;

        /// <summary>
        /// Poll interval for Wait and TryWait.
        /// </summary>
        protected int _sleepingTimeInMilliseconds = 50;

        /// <summary>
        /// FutureQueue finds this future by this value; only SetId changes it.
        /// </summary>
        protected Guid _id;

        /// <summary>
        /// Gets the Error of the target Future.
        /// </summary>
        public virtual Exception Error
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _error;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Check if the Future has failed.
        /// </summary>
        public virtual bool HasFailed
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _GetInternalState() == FutureStateId.Failed;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        public virtual bool HasCanceled
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _GetInternalState() == FutureStateId.Canceled;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Virtual so FutureGroup can derive the state from its two children; the public properties
        /// call it under this future's read lock.
        /// </summary>
        protected virtual FutureStateId _GetInternalState()
        {
            return _state;
        }

        /// <summary>
        /// Check if the Future has succeeded.
        /// </summary>	
        public virtual bool HasSucceeded
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _GetInternalState() == FutureStateId.Succeeded;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Check if the Future is pending. When a future was created, it's state is set to pending until
        /// the Future has changed it's state to success or failed.
        /// </summary>
        public virtual bool IsPending
        {
            get
            {
                _lock.EnterReadLock();
                try
                {                    
                    return _GetInternalState() == FutureStateId.Pending;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        public virtual void SetError(Exception exception)
        {
            Assertion.DEBUG_NOTNULL(exception, "Future.SetError.exception");
            Assertion.DEBUG_CONDITION(_GetInternalState() == FutureStateId.Pending,
                "Future.SetError._state");
            _lock.EnterWriteLock();
            try
            {
                _error = exception;
                _state = FutureStateId.Failed;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public virtual void SetCancel()
        {
            Assertion.DEBUG_CONDITION(_GetInternalState() == FutureStateId.Pending,
                "Future.SetError._state");            
            _lock.EnterWriteLock();
            try
            {       
                _state = FutureStateId.Canceled;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public virtual void SetId(Guid id)
        {
            _lock.EnterWriteLock();
            try
            {
                _id = id;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public virtual Guid GetId()
        {
            _lock.EnterReadLock();
            try
            {
                return _id;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets the state of the Future.
        /// </summary>
        public virtual FutureStateId State
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _GetInternalState();
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        public void Wait()
        {
            _Wait(true);
        }

        /// <summary>
        /// Polls every _sleepingTimeInMilliseconds until the state leaves Pending, and never
        /// returns if nothing completes the future. With lockIt false the state is read without the
        /// read lock, for a caller that already holds _lock and so cannot enter it again.
        /// </summary>
        protected virtual void _Wait(bool lockIt)
        {
            while (true)
            {
                if (lockIt)
                    _lock.EnterReadLock();
                try
                {
                    if(!(_GetInternalState() == FutureStateId.Pending))
                        break;
                }
                finally
                {
                    if (lockIt)
                        _lock.ExitReadLock();
                }
                // Sleeping outside the lock lets a writer complete the future between polls.
                Sleep(_sleepingTimeInMilliseconds);
            }
        }

        /// <summary>
        /// Returns true once the state is not Pending, false when the timeout passes first.
        /// Example: with a timeout of 0, a pending future returns false on the first check, while a
        /// finished one returns true.
        /// </summary>
        public virtual bool TryWait(int timeOutInMilliseconds)
        {
            bool retVal = true;
            DateTime startTime = DateTime.Now;
            while (this.IsPending)
            {
                if (DateTime.Now >= startTime.AddMilliseconds(timeOutInMilliseconds))
                {
                    retVal = false;
                    break;
                }
                Sleep(_sleepingTimeInMilliseconds);
            }
            return retVal;
        }

        /// <summary>
        /// Spins on Environment.TickCount without yielding, so a waiter keeps a processor busy for
        /// the whole interval.
        /// </summary>
        public static void Sleep(int milliseconds)
        {
            int start = Environment.TickCount;
            do
            {
            }
            while (Environment.TickCount - start < milliseconds);
        }

        /// <summary>
        /// The group keeps references to both operands, so its state follows their later changes.
        /// </summary>
        public static Future operator |(Future leftFuture, Future rightFuture)
        {            
            return new FutureAny(leftFuture, rightFuture);
        }

        /// <summary>
        /// Chaining a &amp; b &amp; c nests groups, so every state read walks the whole tree.
        /// </summary>
        public static Future operator &(Future leftFuture, Future rightFuture)
        {
            return new FutureAll(leftFuture, rightFuture);
        }

        public virtual void SetState(FutureStateId state)
        {
            Assertion.ALWAYS_CONDITION(false, "SetState. not implemented");
        }
    }
}
