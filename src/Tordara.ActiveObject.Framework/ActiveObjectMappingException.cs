/*
 * Raised when reflection cannot find a passive object's method, its Operation attribute or the
 * guard that attribute names; constructors forward message and inner exception to
 * ApplicationException.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Tordara.ActiveObject.Framework
{
	public class ActiveObjectMappingException : ApplicationException, ISerializable
	{
		public ActiveObjectMappingException()
		{
		}

		public ActiveObjectMappingException(string message)
			: base(message)
		{
		}

		public ActiveObjectMappingException(string message, Exception inner)
			: base(message, inner)
		{
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected ActiveObjectMappingException(SerializationInfo info, StreamingContext context)
		{
		}
	}
}
