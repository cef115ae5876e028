/*
 * Creates operations by reflection from an operation type the caller chooses.
 * Activator.CreateInstance selects the constructor by the argument list, so each path's argument
 * order must match its target type's constructor. A type without such a constructor makes
 * CreateInstance throw MissingMethodException. A type that does not implement IOperation gives
 * null from the as-cast.
 */
using System;
using System.Reflection;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class OperationBuilder
    {
        private OperationBuilder()
        { }

        public static IOperation BuildCustomOperation<TReturnValue>(Type operationType, int priority, Future<TReturnValue> future, MethodInfo servantMethodInfo, MethodInfo guardMethodInfo, object[] servantParameters)
        {
            Assertion.DEBUG_NOTNULL(operationType, "ActiveObjProxy._Execute.operationType");
            Assertion.DEBUG_NOTNULL(servantMethodInfo, "ActiveObjProxy._Execute.servantMethodInfo");
            Assertion.DEBUG_NOTNULL(guardMethodInfo, "ActiveObjProxy._Execute.guardMethodInfo");
            Assertion.DEBUG_NOTNULL(future, "ActiveObjProxy._Execute.future");

            // Custom path: the guard and servant MethodInfos become invokers, passed as priority,
            // future, guard invoker, servant invoker, parameters.
            return Activator.CreateInstance(
                operationType,
                priority,
                future,
                MethodInvokerBuilder.BuildInvoker(guardMethodInfo),
                MethodInvokerBuilder.BuildInvoker(servantMethodInfo),
                servantParameters) as IOperation;
        }

        public static IOperation BuildServantOperation<TReturnValue>(Type operationType, int priority, Future<TReturnValue> future, IServant<TReturnValue> servant, object[] servantParameters)
        {
            Assertion.DEBUG_NOTNULL(future, "ActiveObjProxy._CreateOperationServant.future");
            Assertion.DEBUG_NOTNULL(operationType, "ActiveObjProxy._CreateOperationServant.operationType");
            Assertion.DEBUG_NOTNULL(servant, "ActiveObjProxy._CreateOperationServant.servant");

            // Servant path: arguments are servant, priority, future, parameters, the order
            // ServantOperation's constructor declares.
            return Activator.CreateInstance(
                operationType,
                servant,
                priority,
                future,
                servantParameters) as IOperation;
        }
    }
}
