#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace Tordara.ActiveObject.Framework
{
    /// <summary>
    /// The exception that is thrown when an error has occured inside the
    /// operation's Failed method.
    /// </summary>
    public class OperationFailedMethodException : ApplicationException
    {
        public OperationFailedMethodException()
        { }

        public OperationFailedMethodException(string message)
            : base(message)
        { }

        public OperationFailedMethodException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Does not call the base serialization constructor, so the message and inner exception are
        /// not restored on deserialization.
        /// </summary>
        protected OperationFailedMethodException(SerializationInfo info, StreamingContext context)
        { }
    }
}
