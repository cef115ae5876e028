/*
 * Delegate that takes a target object and an argument array and returns an object.
 */
namespace Tordara.ActiveObject.Framework
{
    public delegate object MethodInvokeHandler(object obj, object[] parameters);
}
