/*
 * Exception given to the assertion in Future<T>.Value's getter for a future that did not succeed;
 * its constructors just pass through to ApplicationException.
 */
#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace Tordara.ActiveObject.Framework
{
    public class OperationFailedException : ApplicationException
    {
        public OperationFailedException()
        { }

        public OperationFailedException(string message)
            : base(message)
        { }

        public OperationFailedException(string message, Exception inner)
            : base(message, inner)
        { }

        protected OperationFailedException(SerializationInfo info, StreamingContext context)
        { }
    }
}
