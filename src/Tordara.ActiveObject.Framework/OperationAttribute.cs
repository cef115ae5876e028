/*
 * Attribute carrying three settings for an operation: a priority, a type and a guard method name,
 * all set by the constructor and exposed as read-write properties.
 */
#region Using Directives

using System;

#endregion

namespace Tordara.ActiveObject.Framework
{
    public class OperationAttribute : Attribute
    {        
        public OperationPriorityId Priority { get; set; }

        public Type OperationType { get; set; }

        public string GuardMethodName { get; set; }

        public OperationAttribute(OperationPriorityId priority, 
            Type operationType, 
            string guardMethodName)
        {
            Priority = priority;
            OperationType = operationType;
            GuardMethodName = guardMethodName;
        }
    }
}
