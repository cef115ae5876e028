/*
 * Wraps IServant work in operations and sends them to a dispatcher. Execute runs the servant once
 * and returns a plain future. ExecuteAll repeats it: each run's completion callback compares the
 * result with exitValue and dispatches another run while they differ. When they match, it records
 * a final state for the chain. The caller gets a manual future whose id is a fresh Guid key. That
 * key ties the chain's futures together in _futureQueue, and CancelExecute uses it to stop the
 * chain at its next step.
 */
using System;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
        public class ActiveObjectProxyServant : ActiveObjectProxyBase
        {
                /// <summary>
                /// Shared by every ExecuteAll chain. Each key holds the manual future returned to
                /// the caller, the callback future of each run and the cancel flag that
                /// _ExecuteChain checks.
                /// </summary>
                protected FutureQueue _futureQueue = new FutureQueue();

                /// <summary>
                /// Single run. A plain Future and an operation of operationType wrapping the
                /// servant go to Dispatch, and the servant's result arrives in the returned future.
                /// Priority is cast to int, so JustNow becomes -1.
                /// </summary>
                public Future<TReturnValue> Execute<TReturnValue>(IDispatcher dispatcher, Type operationType, IServant<TReturnValue> servant,
                        OperationPriorityId priority)
                {
                        Assertion.ALWAYS_NOTNULL (dispatcher, "CustomActiveObjectProxy.Execute3.dispatcher");
                        Assertion.ALWAYS_NOTNULL (servant, "CustomActiveObjectProxy.Execute3.servant");
                        Assertion.ALWAYS_NOTNULL (operationType, "CustomActiveObjectProxy.Execute3.operationType");

                        var future = FutureBuilder.Build<TReturnValue>(typeof (Future<TReturnValue>), null);
                        IOperation operation = OperationBuilder.BuildServantOperation(operationType, (int)priority, future, servant, null);

                        return Dispatch(dispatcher, future, operation);
                }

                /// <summary>
                /// Repeating run with no completion callback: null is passed on, so FutureBuilder
                /// builds the manual future without attaching anything.
                /// </summary>
                public Future ExecuteAll<TReturnValue>(IDispatcher dispatcher, Type operationType, IServant<TReturnValue> servant, OperationPriorityId priority, TReturnValue exitValue)
                {
                        Assertion.ALWAYS_NOTNULL (dispatcher, "ServantActiveObjectProxy.Execute4.dispatcher");
                        Assertion.ALWAYS_NOTNULL (servant, "ServantActiveObjectProxy.Execute4.servant");
                        Assertion.ALWAYS_NOTNULL (operationType, "ServantActiveObjectProxy.Execute4.operationType");

                        return _ExecuteAll(dispatcher, operationType, servant, priority, exitValue, null);
                }

                /// <summary>
                /// Same loop as the overload above, but doneCallback is required and is attached to
                /// the manual future returned to the caller.
                /// </summary>
                public Future ExecuteAll<TReturnValue>(IDispatcher dispatcher, Type operationType, IServant<TReturnValue> servant, OperationPriorityId priority, TReturnValue exitValue, Action<TReturnValue> doneCallback)
                {
                        Assertion.ALWAYS_NOTNULL (dispatcher, "ServantActiveObjectProxy.Execute5.dispatcher");
                        Assertion.ALWAYS_NOTNULL (servant, "ServantActiveObjectProxy.Execute5.servant");
                        Assertion.ALWAYS_NOTNULL (operationType, "ServantActiveObjectProxy.Execute5.operationType");
                        Assertion.ALWAYS_CONDITION (doneCallback != null, "ServantActiveObjectProxy.Execute5.doneCallback");

                        return _ExecuteAll(dispatcher, operationType, servant, priority, exitValue, doneCallback);
                }

                /// <summary>
                /// Only sets a flag in the queue. A run already dispatched still finishes; the next
                /// _ExecuteChain step sees the flag and ends the chain as Canceled instead of
                /// dispatching.
                /// </summary>
                public void CancelExecute(Guid futureId)
                {
                        _futureQueue.CancelTask(futureId);
                }

                private Future _ExecuteAll<TReturnValue>(IDispatcher dispatcher, Type operationType, IServant<TReturnValue> servant, OperationPriorityId priority, TReturnValue exitValue, Action<TReturnValue> doneCallback)
                {
                        // One key names the whole chain in _futureQueue and also becomes the
                        // returned future's id, so that id is what CancelExecute expects.
                        var key = Guid.NewGuid();
                        // Decides after each run whether to continue. Example: with exitValue 0, a
                        // result of 3 chains another run, and a later result of 0 stops the chain.
                        // The static Equals also treats two nulls as equal.
                        var futureCallback = FutureBuilder.Build<TReturnValue>(typeof(FutureCallback<TReturnValue>), value =>
                                {
                                        if (!Equals(value, exitValue))
                                        {
                                                _ExecuteChain(dispatcher, operationType, servant, key, priority, exitValue);
                                        }
                                        else
                                        {
                                                _futureQueue.SetFinalFutureState(key, FutureStateId.Pending, false);
                                        }
                                });


                        // The manual future and the first callback future are registered under the
                        // key before the first Dispatch, so the key exists before any callback can
                        // look it up.
                        var futureManual = FutureBuilder.Build<TReturnValue>(typeof(FutureManual<TReturnValue>), doneCallback);
                        futureManual.SetId(key);
                        _futureQueue.AddFutureToTaskList(futureManual, futureCallback, false);

                        IOperation operation = OperationBuilder.BuildServantOperation(operationType, (int)priority, futureCallback, servant, null);
                        Dispatch(dispatcher, futureCallback, operation);
                        // The caller gets the manual future, not the callback future of the first
                        // run.
                        return futureManual;
                }

                /// <summary>
                /// One further step of the loop, started from the previous run's callback with the
                /// same key, servant, priority and exitValue.
                /// </summary>
                private void _ExecuteChain<TReturnValue>(IDispatcher dispatcher, Type operationType, IServant<TReturnValue> servant, Guid key, OperationPriorityId priority, TReturnValue exitValue)
                {
                        // Cancellation is checked only here, between runs, before a new operation
                        // is built.
                        if (!_futureQueue.IsTaskCanceled(key))
                        {
                                var futureCallback = FutureBuilder.Build<TReturnValue>(typeof(FutureCallback<TReturnValue>), value =>
                                {
                                        if (!Equals(value, exitValue))
                                        {
                                                _ExecuteChain(dispatcher, operationType, servant, key, priority, exitValue);
                                        }
                                        else
                                        {
                                                _futureQueue.SetFinalFutureState(key, FutureStateId.Pending, false);
                                        }
                                });
                                IOperation operation = OperationBuilder.BuildServantOperation(operationType, (int)priority, futureCallback,
                                        servant, null);
                                Dispatch(dispatcher, futureCallback, operation);
                                // The new callback future joins the key's group after it has been
                                // dispatched.
                                _futureQueue.AddFutureToTaskGroup(key, futureCallback);
                        }
                        else
                        {
                                // A canceled chain dispatches nothing more and records Canceled as
                                // its final state.
                                _futureQueue.SetFinalFutureState(key, FutureStateId.Canceled, true);
                        }
                }
        }
}
