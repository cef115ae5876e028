/*
 * Unit of work for the scheduler: a priority, a result future, a guard delegate and a servant
 * delegate with its parameters. The scheduler assigns Id, asks AllowInvoke whether it may run,
 * calls Invoke to put the servant's result in the future, and calls Failed to put an exception
 * there instead.
 */
#region Using directives

using System;
using Tordara.Utility;
#endregion

namespace Tordara.ActiveObject.Framework
{
    [Serializable]
    public class Operation<TReturnValue> : IOperation
    {
        protected long _id;

        /// <summary>
        /// Lower numbers are tried first by PriorityAndLIFO; FIFO ignores it.
        /// </summary>
        protected int _priority = 0;

        protected Future<TReturnValue> _future;

        protected MethodInvokeHandler _servantMethod;

        protected MethodInvokeHandler _guardMethod;

        protected object[] _parameters;

        public Guid ScopeId { get; set; }
        /// <summary>
        /// Leaves the future and delegates null; Invoke and Failed assert on them.
        /// </summary>
        internal Operation()
        {
        }

        public Operation(
            int priority,
            Future<TReturnValue> future,            
            MethodInvokeHandler guardMethod,
            MethodInvokeHandler servantMethod,
            object[] parameters)
        {
            Assertion.ALWAYS_NOTNULL(future, "Operation.future");
            Assertion.ALWAYS_NOTNULL(guardMethod, "Operation.guardMethod");
            Assertion.ALWAYS_NOTNULL(servantMethod, "Operation.servantMethod");
            _priority = priority;
            _future = future;
            _servantMethod = servantMethod;
            _guardMethod = guardMethod;
            _parameters = parameters;
        }

        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int Priority
        {
            get
            {
                return _priority;
            }            
        }

        public virtual void Failed(Exception exception)
        {
            Assertion.ALWAYS_NOTNULL(_future, "Operation.Failed._future");
            Assertion.ALWAYS_NOTNULL(exception, "Operation.Failed.exception");
            _future.SetError(exception);
        }     

        public virtual bool AllowInvoke()
        {
            bool retVal = true;
            if (_guardMethod != null)
                retVal = (bool)_guardMethod(this, null);
            return retVal;
        }

        public virtual void Invoke()
        {
            Assertion.ALWAYS_NOTNULL(_future, "Operation.Invoke._future");
            Assertion.ALWAYS_NOTNULL(_servantMethod, "Operation.Invoke._servantMethod");            
            // Setting Value marks the future Succeeded. An exception from the servant, or a result
            // that cannot be cast, leaves the future pending and reaches the scheduler, which
            // passes it to Failed.
            _future.Value = (TReturnValue)_servantMethod(this, _parameters);
        }
    }
}
