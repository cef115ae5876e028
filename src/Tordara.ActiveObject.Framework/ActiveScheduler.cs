/*
 * Runs queued operations one at a time on a single worker thread that the constructor starts.
 * Dispatch gives each operation a rising Id and adds it to a shared list under _syncObj, pulsing
 * the worker. Process waits while the list is empty or paused, orders the list with the sort
 * strategy, runs the first operation whose guard allows it, and passes any failure to that
 * operation's Failed method. Stop and Start pause and resume between operations, and Dispose
 * queues a shutdown marker and joins the thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Tordara.Utility;
using System.Runtime.CompilerServices;

namespace Tordara.ActiveObject.Framework
{
    /// <summary>
    /// Responsible to schedule the invocation of operations.
    /// This class starts a worker thread to execute the request for scheduling the operation
    /// </summary>
    public class ActiveScheduler : IDispatcher, IDisposable
    {
        /// <summary>
        /// Compared by reference in Process; reaching it ends the worker loop.
        /// </summary>
        private IOperation _shutdownOperation = new NullOperation();

        /// <summary>
        /// Guards _operationList, _paused and _currentSortStrategy, and is the monitor the worker
        /// waits on.
        /// </summary>
        private object _syncObj = new object();

        private bool _disposed = false;

        protected IQueueSortStrategy _currentSortStrategy = null;

        private bool _paused = false;

        private long _messageId = 0;

        Thread _queueThread = null;

        protected List<IOperation> _operationList = new List<IOperation>();

        public ActiveScheduler(ThreadPriority priority)
        {
            _currentSortStrategy = new PriorityAndLIFO();
            _queueThread = new Thread(new ThreadStart(this.Process));
            _queueThread.Priority = priority;
            _queueThread.Start();
        }

        public ActiveScheduler() :
            this(ThreadPriority.Normal)
        {            
        }

        protected long GetNextPosition()
        {
            // Interlocked keeps Ids unique and rising when several threads dispatch at once; the
            // first Id is 1.
            return Interlocked.Increment(ref _messageId);
        }

        public void Dispatch(IOperation operation)
        {            
            Assertion.ALWAYS_NOTNULL(operation, "ActiveScheduler.Dispatch.operation");
            // The Id is set before the operation enters the list, so the sort strategy always sees
            // its final value.
            operation.Id = GetNextPosition();
            Enqueue(operation);
        }

        public void SetStrategy(IQueueSortStrategy strategy)
        {
            Assertion.ALWAYS_NOTNULL(strategy, "ActiveScheduler.SetStrategy.strategy");
            lock (_syncObj)
            {
                _currentSortStrategy = strategy;
            }
        }

        /// <summary>
        /// Only sets the flag; a running operation finishes, and the worker then waits until Start
        /// pulses it.
        /// </summary>
        public void Stop()
        {            
            lock (_syncObj)
            {
                Assertion.DEBUG_CONDITION(!_paused, "ActiveScheduler.Pause._paused");
                _paused = true;
            }
        }

        public void Start()
        {
            lock (_syncObj)
            {
                Assertion.DEBUG_CONDITION(_paused, "ActiveScheduler.Resume._paused");
                if (_paused)
                {
                    _paused = false;
                    Monitor.Pulse(_syncObj);
                }
            }
        }

        public event ProcessOperationHandler WhenOperationProcessed;

        /// <summary>
        /// Enqueue the operation
        /// </summary>
        /// <param name="operation">unit of work</param>
        protected virtual void Enqueue(IOperation operation)
        {
            Assertion.DEBUG_NOTNULL(operation, "ActiveScheduler.Enqueue.operation");
            lock (_syncObj)
            {
                _operationList.Add(operation);
                Monitor.Pulse(_syncObj);
            }
        }

        private IOrderedEnumerable<IOperation> _GetSortedList()
        {
            Assertion.DEBUG_NOTNULL(_currentSortStrategy, "ActiveScheduler._GetSortedList._currentSortStrategy");
            Assertion.DEBUG_NOTNULL(_operationList, "ActiveScheduler._GetSortedList._operationList");
            return _currentSortStrategy.GetSortedList(_operationList);
        }

        /// <summary>
        /// Dequeues the operation.
        /// </summary>
        /// <returns>unit of work, or null while no guard allows one</returns>
        protected virtual IOperation Dequeue(out Exception guardError)
        {
            // Called from Process with _syncObj held, so guards run under the lock and a slow
            // guard delays every Dispatch.
            IOperation result = null;
            Assertion.DEBUG_NOTNULL(_shutdownOperation, "ActiveScheduler.Dequeue._shutdownOperation");

            bool allow = false;
            guardError = null;

            IOrderedEnumerable<IOperation> SortedList = _GetSortedList();

            // Guards are tried in the strategy's order, and the first that returns true or throws
            // is chosen; a throwing guard's operation is returned with the exception so Process
            // can fail it. Null is returned when no guard allows, and the list is left unchanged.
            foreach (IOperation operation in SortedList)
            {
                try
                {
                    allow = operation.AllowInvoke();
                }
                catch (Exception err)
                {
                    allow = true; //we want to forward guard error here
                    guardError = err;
                }
                if (allow)
                {
                    result = operation;
                    break;
                }
            }
            if (allow && result != null)
                _operationList.Remove(result);

            return result;
        }

        protected virtual bool _ShouldWait()
        {
            return _operationList.Count == 0 | _paused;
        }

        /// <summary>
        /// Process method that would run on a separate thread
        /// responsible to do the operation invocations.
        /// </summary>                
        protected virtual void Process()
        {
            while (true)
            {
                Exception exception;
                IOperation operation = null;
                lock (_syncObj)
                {
                    while (_ShouldWait())
                        Monitor.Wait(_syncObj);

                    operation = Dequeue(out exception);
                }

                // No guard allowed anything; the list is still non-empty, so the loop re-checks
                // the guards without waiting.
                if (operation == null)
                    continue;
                // Operations still in the list when the marker is reached are not run.
                if (operation == _shutdownOperation)
                    break;

                try
                {
                    if (exception == null)
                    {
                        operation.Invoke();
                    }
                    else
                    {
                        // Wrapping the guard exception sends it down the same Failed path as an
                        // exception from Invoke.
                        throw new GuardFailedException("The guard method has failed", exception);
                    }
                }
                catch (Exception err)
                {
                    try
                    {
                        operation.Failed(err);//set Future<TReturnValue>::State to faile by -> _future.SetError(exception);
                    }
                    catch (Exception)
                    {
                        //the future already carries the error; a failing Failed method must not end the worker thread
                    }
                }
                finally
                {
                    // Raised on the worker thread after every dequeued operation, succeeded or
                    // failed; a slow handler delays the next one.
                    if (WhenOperationProcessed != null)
                        WhenOperationProcessed(this, operation);
                }
            }
        }

        public void Dispose()
        {
            // Clearing the pause lets a paused worker, woken by Enqueue's pulse, reach the
            // shutdown marker.
            _paused = false;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Enqueue rather than Dispatch, so the marker gets no new Id; its place in the
                    // order comes from its own Priority and Id.
                    Enqueue(this._shutdownOperation);
                    // Blocks until the worker reaches the marker, so operations sorted before it
                    // still run; called from the worker thread itself, this join would never
                    // return.
                    _queueThread.Join();                    
                }
                _disposed = true;
            }
        }
    }
}
