/*
 * Tracks tasks by pairing a final-result future with the future for the task's current work and a
 * cancel flag. Entries are added by future but found by the Guid from GetId, and one
 * ReaderWriterLockSlim covers all access. The work future can be widened with
 * AddFutureToTaskGroup, and SetFinalFutureState copies its outcome, or a given state, onto the
 * final future.
 */
using Tordara.Utility;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace Tordara.ActiveObject.Framework
{
    public class FutureQueue
    {
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        /// <summary>
        /// Keyed by the final future object; First is the current work future and Second the cancel
        /// flag. Adding the same final future twice throws from Dictionary.Add.
        /// </summary>
        protected Dictionary<Future, VPair<Future, bool>> _futureState = new Dictionary<Future, VPair<Future, bool>>();

        public void AddFutureToTaskList(Future finalResult, Future currentResult, bool cancel)
        {
            Assertion.DEBUG_NOTNULL(finalResult, "AddToFutureList.finalResult");
            Assertion.DEBUG_NOTNULL(currentResult, "AddToFutureList.currentResult");
            _lock.EnterWriteLock();
            try
            {
                _futureState.Add(finalResult, new VPair<Future, bool>(currentResult, cancel));
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void RemoveFutureFromTaskList(Guid key)
        {
            Assertion.DEBUG_NOTNULL(key, "RemoveFutureFromTaskList.key");
            _lock.EnterWriteLock();
            try
            {     
                Assertion.DEBUG_CONDITION(_futureState.Remove(_GetKey(key)), "RemoveFutureFromTaskList");
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// SetState and SetError run while this queue's write lock is held, so a callback they fire
        /// must not call back into this queue on the same thread.
        /// </summary>
        public void SetFinalFutureState(Guid key, FutureStateId otherState, bool setOther)
        {
            _lock.EnterWriteLock();            
            try
            {                      
                Future first = _GetKey(key);
                if (setOther)
                    first.SetState(otherState);
                else
                {
                    Future second = _GetCurrentResult(key);
                    // A failed work future passes on its Error; any other state is copied as it
                    // is, Pending included.
                    if (second.HasFailed)
                    {
                        first.SetError(second.Error);
                    }
                    else
                        first.SetState(second.State);
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public bool IsTaskCanceled(Guid key)
        {
            _lock.EnterReadLock();
            try
            {
                return _GetCancel(key);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public void AddFutureToTaskGroup(Guid key, Future valueToUpdate)
        {
            Assertion.DEBUG_NOTNULL(key, "UpdateFuture.key");
            _lock.EnterWriteLock();
            try
            {
                Future future = _GetCurrentResult(key);
                Assertion.DEBUG_NOTNULL(future, "UpdateFuture.future");
                Assertion.DEBUG_NOTNULL(valueToUpdate, "UpdateFuture.valueToUpdate");
                // VPair is a reference type, so this replaces the stored work future. Example:
                // starting with work C, adding A and then B gives (C & A) & B, which succeeds only
                // when all three do.
                _GetRecordByKey(key).Value.First = future & valueToUpdate;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Only records the request; running work is not stopped here, and callers see the flag
        /// through IsTaskCanceled.
        /// </summary>
        public void CancelTask(Guid key)
        {
            Assertion.DEBUG_NOTNULL(key, "UpdateCancelOfFuture.key");
            _lock.EnterWriteLock();
            try
            {                
                _SetCancel(key);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private KeyValuePair<Future, VPair<Future, bool>> _GetRecordByKey(Guid key)
        {
            // Linear scan by Guid; when nothing matches, FirstOrDefault yields a pair with a null
            // Key, which the assertion reports. With duplicate Guids the first entry found wins.
            KeyValuePair<Future, VPair<Future, bool>> item = _futureState.FirstOrDefault(z => z.Key.GetId() == key);
            Assertion.ALWAYS_NOTNULL(item.Key, "_GetRecordByKey.key");
            return item;
        }

        private Future _GetKey(Guid key)
        {
            return _GetRecordByKey(key).Key;
        }

        private bool _GetCancel(Guid key)
        {
            return _GetRecordByKey(key).Value.Second;
        }

        private void _SetCancel(Guid key)
        {
            _GetRecordByKey(key).Value.Second = true;
        }

        private Future _GetCurrentResult(Guid key)
        {
            return _GetRecordByKey(key).Value.First;
        }
    }
}
