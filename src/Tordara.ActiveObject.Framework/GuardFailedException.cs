/*
 * Exception type for a guard that refuses an operation. The usual constructors forward message and
 * inner exception to ApplicationException, and a protected serialization constructor serves
 * ISerializable.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Tordara.ActiveObject.Framework
{
    public class GuardFailedException : ApplicationException, ISerializable
    {
        public GuardFailedException()
        {
        }

        public GuardFailedException(string message)
            : base(message)
        {
        }

        public GuardFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected GuardFailedException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
