/*
 * Turns a MethodInfo into a MethodInvokeHandler that ignores the sender and invokes the method
 * with the given parameters. Instance methods run on one cached object per declaring type, so all
 * invokers for that type share its state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class MethodInvokerBuilder
    {
        private static Dictionary<Type, object> _passiveObjects = new Dictionary<Type, object>();

        private MethodInvokerBuilder()
        { }

        public static MethodInvokeHandler BuildInvoker(MethodInfo methodInfo)
        {
            Assertion.ALWAYS_NOTNULL(methodInfo, "BuildInvoker.methodInfo");
            // DoNotWrapExceptions passes the target's own exception to the caller, not a
            // TargetInvocationException.
            return (sender, parameters) => methodInfo.Invoke(
                methodInfo.IsStatic ? null : _GetPassiveObject(methodInfo.DeclaringType),
                BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }

        private static object _GetPassiveObject(Type passiveObjectType)
        {
            // The lock spans lookup and creation, so concurrent first calls create one instance,
            // even through a non-public constructor.
            lock (_passiveObjects)
            {
                object passiveObject;
                if (!_passiveObjects.TryGetValue(passiveObjectType, out passiveObject))
                {
                    passiveObject = Activator.CreateInstance(passiveObjectType, true);
                    _passiveObjects.Add(passiveObjectType, passiveObject);
                }
                return passiveObject;
            }
        }
    }
}
