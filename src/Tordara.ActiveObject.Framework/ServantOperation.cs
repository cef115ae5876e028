/*
 * Operation that hands its work to an IServant. CanDoWork acts as the guard, and DoWork's result
 * is written to the future's Value. On failure the base handling runs first, then the servant
 * rolls back. The constructor's parameter order must stay in step with
 * OperationBuilder.BuildServantOperation, which creates it by reflection.
 */
using System;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    [Serializable]
    public class ServantOperation<TReturnValue> : Operation<TReturnValue>
    {
        protected IServant<TReturnValue> _servant = null;
        public ServantOperation(IServant<TReturnValue> servant, int priority, Future<TReturnValue> future, object[] parameters)
            : base()
        {
            Assertion.ALWAYS_NOTNULL(servant, "Operation.servant");
            Assertion.ALWAYS_NOTNULL(future, "Operation.future");

            // Parameters are stored for the base class; Invoke does not pass them to the servant.
            _servant = servant;
            _priority = priority;
            _future = future;
            _parameters = parameters;
        }

        public override bool AllowInvoke()
        {
            return _servant.CanDoWork();
        }

        public override void Invoke()
        {
            _future.Value = _servant.DoWork();
        }

        public override void Failed(Exception exception)
        {
            base.Failed(exception);
            _servant.RollbackWork();
        }
    }
}
