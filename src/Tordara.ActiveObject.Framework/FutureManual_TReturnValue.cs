/*
 * Callback future whose state can be set directly to any value, firing the callback after the lock
 * is released; the stored value is left untouched.
 */
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class FutureManual<TReturnValue> : FutureCallback<TReturnValue>
    {
        public override void SetState(FutureStateId state)
        {
            _lock.EnterWriteLock();
            try
            {
                _state = state;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            CallCallBack(true);
        }        
    }    
}
