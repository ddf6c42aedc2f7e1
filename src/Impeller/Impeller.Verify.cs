/*
 * Assertion helpers in two strengths. The throwing checks raise a plain Exception with a prefixed
 * message. The expecting checks only log through Unity's Debug.Log and let execution continue. The
 * formatting variants build their message and pass a false condition to the base check, so each
 * prefix is added in one place.
 */
using System;
using Diagnostics = System.Diagnostics;
using Reflection = System.Reflection;

namespace Impeller
{
	//-------------------------------------------------------------------------------------------------

	public static class Verify
	{
		[Diagnostics.DebuggerStepThrough]
		public static void Require(bool condition, string message)
		{
			if (!condition)
			{
				message = "Invalid game state: " + message;

				throw new Exception(message);
			}
		}

		[Diagnostics.DebuggerStepThrough]
		public static T RequireValue<T>(Maybe<T> possibleValue, string message)
		{
			if (possibleValue.HasValue)
			{
				return possibleValue.Value;
			}

			// Reached only when the Maybe is empty, and the prefix tells this apart from a Require
			// failure.
			message = "Missing Maybe value: " + message;
			throw new Exception(message);
		}

		[Diagnostics.DebuggerStepThrough]
		public static T RequireType<T>(object hopefullyT)
		where T : class
		{
			var possibleT = hopefullyT as T;
			if (possibleT == null)
			{
				var message = string.Format("Wrong Type: expected {0}, found {1}", typeof (T).Name, hopefullyT.GetType().Name);
				throw new Exception(message);
			}

			return possibleT;
		}

		[Diagnostics.DebuggerStepThrough]
		public static void Fail(string format, params object[] args)
		{
			// For example, Fail("bad {0}", 3) throws with the message "Invalid game state: bad 3".
			Require(false, string.Format(format, args));
		}

		//-------------------------------------------------------------------------------------------------
		
		[Diagnostics.DebuggerStepThrough]
		public static void Expect(bool condition, string message)
		{
			if (!condition)
			{
				message = "Unexpected game state: " + message;
				// Logging only, so the caller keeps running after a failed expectation.
				UnityEngine.Debug.Log(message);
			}
		}

		[Diagnostics.DebuggerStepThrough]
		public static void Warn(string format, params object[] args)
		{
			Expect(false, string.Format(format, args));
		}

		[Diagnostics.DebuggerStepThrough]
		public static void UnexpectedCase()
		{
			// Goes through Fail, so the exception reads "Invalid game state: unhandled case".
			Fail("unhandled case");
		}
	}
}
