/*
 * Runs methods of TPassiveObject, chosen by name, as operations on a dispatcher. Each call uses
 * reflection to find the method, its OperationAttribute and the guard method that attribute names.
 * It then builds an operation whose type and priority come from the attribute. One overload
 * returns a Future; the other attaches a callback and returns nothing. Each lookup failure goes to
 * Assertion along with an ActiveObjectMappingException describing it.
 */
using System;
using System.Linq;
using System.Reflection;
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
	public class CustomActiveObjectProxy<TPassiveObject> : ActiveObjectProxyBase
	{
		/// <summary>
		/// Set once from the type argument; every name lookup reflects on this type.
		/// </summary>
		private Type _passiveObjectType;

		public CustomActiveObjectProxy()
		{
			_passiveObjectType = typeof (TPassiveObject);
		}

		/// <summary>
		/// Priority and operation type are not arguments; they come from the method's attribute.
		/// servantParameters is passed through unchecked.
		/// </summary>
		public Future<TReturnValue> Execute<TReturnValue>(IDispatcher dispatcher, string servantMethodName, object[] servantParameters)
		{
			Assertion.ALWAYS_NOTNULL(dispatcher, "CustomActiveObjectProxy.Execute1.dispatcher");
			Assertion.ALWAYS_CONDITION(!string.IsNullOrEmpty(servantMethodName), "CustomActiveObjectProxy.Execute1.servantMethodName");

			var servantAndGuardMethodInfo = _GetServantAndGuardMethodInfo(servantMethodName);
			var future = FutureBuilder.Build<TReturnValue>(typeof (Future<TReturnValue>), null);
			IOperation operation = OperationBuilder.BuildCustomOperation(servantAndGuardMethodInfo.Third.OperationType, (int)servantAndGuardMethodInfo.Third.Priority, future, servantAndGuardMethodInfo.First, servantAndGuardMethodInfo.Second, servantParameters);
			return Dispatch(dispatcher, future, operation);
		}

		/// <summary>
		/// Like the Future overload, but it builds a FutureCallback with doneCallback attached, so
		/// the result is delivered only through that callback.
		/// </summary>
		public void Execute<TReturnValue>(IDispatcher dispatcher, string servantMethodName, object[] servantParameters, Action<TReturnValue> doneCallback)
		{
			Assertion.ALWAYS_NOTNULL (dispatcher, "CustomActiveObjectProxy.Execute2.dispatcher");
			Assertion.ALWAYS_CONDITION (!string.IsNullOrEmpty (servantMethodName), "CustomActiveObjectProxy.Execute2.servantMethodName");
			Assertion.ALWAYS_NOTNULL (doneCallback, "CustomActiveObjectProxy.Execute2.doneCallback");

			var servantAndGuardMethodInfo = _GetServantAndGuardMethodInfo(servantMethodName);
			var future = FutureBuilder.Build<TReturnValue>(typeof (FutureCallback<TReturnValue>), doneCallback);
			IOperation operation = OperationBuilder.BuildCustomOperation(servantAndGuardMethodInfo.Third.OperationType, (int)servantAndGuardMethodInfo.Third.Priority, future, servantAndGuardMethodInfo.First, servantAndGuardMethodInfo.Second, servantParameters);
			Dispatch(dispatcher, future, operation);
		}

		/// <summary>
		/// Result order matters to callers: First is the servant method, Second the guard, Third
		/// the attribute.
		/// </summary>
		private VTriple<MethodInfo, MethodInfo, OperationAttribute> _GetServantAndGuardMethodInfo(string servantMethodName)
		{
			Assertion.ALWAYS_CONDITION(!string.IsNullOrEmpty(servantMethodName), "CustomActiveObjectProxy._GetServantAndGuardMethodInfo.servantMethodName");

			// Searches static and instance, public and non-public methods. A name with several
			// overloads makes GetMethod throw AmbiguousMatchException.
			var servantMethodInfo = _passiveObjectType.GetMethod(servantMethodName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Assertion.ALWAYS_NOTNULL(servantMethodInfo, "CustomActiveObjectProxy._GetServantAndGuardMethodInfo.servantMethodInfo", new ActiveObjectMappingException(string.Format("The method {0} not found!", servantMethodName)));
			// Inherited attributes count; if several are found, only the first is used.
			var operationAttribute = servantMethodInfo.GetCustomAttributes(typeof(OperationAttribute), true).FirstOrDefault() as OperationAttribute;
			Assertion.ALWAYS_NOTNULL(operationAttribute, "CustomActiveObjectProxy._GetServantAndGuardMethodInfo.operationAttribute", new ActiveObjectMappingException(string.Format("The method {0} has not Operation attribute!", servantMethodName)));
			// The guard is found on the same type with the same binding flags, by the name the
			// attribute gives.
			var guardMethodInfo = _passiveObjectType.GetMethod(operationAttribute.GuardMethodName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Assertion.ALWAYS_NOTNULL(guardMethodInfo, "CustomActiveObjectProxy._GetServantAndGuardMethodInfo.guardMethodInfo", new ActiveObjectMappingException(string.Format("The guard {0} of method {1} not found!", operationAttribute.GuardMethodName, servantMethodName)));

			return new VTriple<MethodInfo, MethodInfo, OperationAttribute>(servantMethodInfo, guardMethodInfo, operationAttribute);
		}
	}
}
