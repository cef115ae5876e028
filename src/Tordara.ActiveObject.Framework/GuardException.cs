/*
 * Exception type for guard errors; its constructors pass message and inner exception straight to
 * ApplicationException and add no fields.
 */
#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace Tordara.ActiveObject.Framework
{
    public class GuardException : ApplicationException
    {
        public GuardException()
        { }

        public GuardException(string message)
            : base(message)
        { }

        public GuardException(string message, Exception inner)
            : base(message, inner)
        { }

        protected GuardException(SerializationInfo info, StreamingContext context)
        { }
    }
}
