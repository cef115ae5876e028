/*
 * Two parallel exception types: Assertion's debug-only handler throws DebugAssertionException, and
 * its always-on handler throws AlwaysAssertionException. Their constructors that take args pass
 * the message through string.Format, so a message containing braces must be a valid format string.
 */
namespace Tordara.Utility
{
	using System;
	using System.Runtime.Serialization;

	#region Base exception classes

	[Serializable()]
	public class DebugAssertionException :
		ApplicationException, ISerializable
	{
		public DebugAssertionException() { }

		public DebugAssertionException(string message) : base(message) { }

		public DebugAssertionException(string message, params object[] args) : base(string.Format(message, args)) { }

		/// <summary>
		/// Assertion's handlers always call this overload. They pass null as inner when no
		/// exception was given, and an empty args array when none were. string.Format then returns
		/// the message unchanged unless it contains a placeholder such as {0}, which throws
		/// FormatException.
		/// </summary>
		public DebugAssertionException(string message, Exception inner, params object[] args) : base(string.Format(message, args), inner) { }

		public DebugAssertionException(string message, Exception inner) : base(message, inner) { }

		protected DebugAssertionException(SerializationInfo info, StreamingContext context)
		{}
	}

	[Serializable()]
	public class AlwaysAssertionException :
		ApplicationException, ISerializable
	{
		public AlwaysAssertionException() { }

		public AlwaysAssertionException(string message) : base(message) { }

		public AlwaysAssertionException(string message, params object[] args) : base(string.Format(message, args)) { }

		public AlwaysAssertionException(string message, Exception inner, params object[] args) : base(string.Format(message, args), inner) { }

		public AlwaysAssertionException(string message, Exception inner) : base(message, inner) { }

		protected AlwaysAssertionException(SerializationInfo info, StreamingContext context)
		{}
	}
	#endregion // Base exception classes
}
