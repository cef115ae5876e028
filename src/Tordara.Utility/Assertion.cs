namespace Tordara.Utility
{
	using System;

	public enum PanicCategoryId : byte
	{
		InvalidParameter,
		InvalidState,
		InappropriateCondition
	}

	public delegate void AssertDelegate(PanicCategoryId panicTypeId, bool mustBeCondition, Exception exception, string message, params object[] args);

	public class Assertion
	{
		// Shouldn't be initialized
		private Assertion() { }


		#region Verifications

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_NOTNULL(object objToAssert, string message, params object[] args)
		{
			bool mustBeCondition = objToAssert != null;
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_NOTNULL(object objToAssert, string message, Exception exception)
		{
			bool mustBeCondition = objToAssert != null;
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_NOTNULL(object objToAssert, string message)
		{
			bool mustBeCondition = objToAssert != null;
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_PARAM(bool mustBeCondition, string message, params object[] args)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_PARAM(bool mustBeCondition, string message, Exception exception)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_PARAM(bool mustBeCondition, string message)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_STATE(bool mustBeCondition, string message, params object[] args)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_STATE(bool mustBeCondition, string message, Exception exception)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_STATE(bool mustBeCondition, string message)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_CONDITION(bool mustBeCondition, string message, params object[] args)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_CONDITION(bool mustBeCondition, string message, Exception exception)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void DEBUG_CONDITION(bool mustBeCondition, string message)
		{
			_DebugOnlyHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, null, message);
		}


		#endregion Verifications

		#region Requirements

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_PARAM(bool mustBeCondition, string message, params object[] args)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_PARAM(bool mustBeCondition, string message, Exception exception)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter,mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_PARAM(bool mustBeCondition, string message)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_STATE(bool mustBeCondition, string message, params object[] args)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_STATE(bool mustBeCondition, string message, Exception exception)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_STATE(bool mustBeCondition, string message)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidState, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_CONDITION(bool mustBeCondition, string message, params object[] args)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_CONDITION(bool mustBeCondition, string message, Exception exception)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_CONDITION(bool mustBeCondition, string message)
		{
			_AlwaysHandler.Invoke(PanicCategoryId.InappropriateCondition, mustBeCondition, null, message);
		}


		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_NOTNULL(object objToAssert, string message, params object[] args)
		{
			bool mustBeCondition = objToAssert != null;
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message, args);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_NOTNULL(object objToAssert, string message, Exception exception)
		{
			bool mustBeCondition = objToAssert != null;
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, exception, message);
		}

		/// <summary>
		///	Verify something at both debug and non-debug mode.
		///	Exception isn't optional.
		///	Once you pass a Exception, message and args is disabled.
		///	Just use one 'message' parameter if you want to provide a string message only.
		/// </summary>
		public static void ALWAYS_NOTNULL(object objToAssert, string message)
		{
			bool mustBeCondition = objToAssert != null;
			_AlwaysHandler.Invoke(PanicCategoryId.InvalidParameter, mustBeCondition, null, message);
		}


		#endregion // Requirements

		#region Delegates

		private static AssertDelegate _DebugOnlyHandler = new AssertDelegate(RunAtDebugModeOnly);

		private static AssertDelegate _AlwaysHandler = new AssertDelegate(RunThisAlways);

		private static void RunAtDebugModeOnly(PanicCategoryId panicTypeId, bool mustBeCondition, Exception exception, string message, params object[] args)
		{
#if DEBUG
			if (!mustBeCondition)
			{
				throw new DebugAssertionException(message, exception, args);
			}
#endif
		}

		private static void RunThisAlways(PanicCategoryId panicTypeId, bool mustBeCondition, Exception exception, string message, params object[] args)
		{
			if (!mustBeCondition)
			{
				throw new AlwaysAssertionException(message, exception, args);
			}
		}

		#endregion // Delegates
	}
}
