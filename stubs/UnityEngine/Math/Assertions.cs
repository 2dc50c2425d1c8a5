// Stand-in for the Unity engine: UnityEngine.Assertions; a failed check throws AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		private readonly string userMessage;

		public AssertionException(string message, string userMessage) : base(message)
		{
			this.userMessage = userMessage;
		}

		public override string Message
		{
			get
			{
				string m = base.Message;
				if (userMessage != null)
				{
					m = m + "\n" + userMessage;
				}
				return m;
			}
		}
	}

	/// <summary>
	/// These checks always run in this stub. In Unity the Assert methods carry
	/// Conditional("UNITY_ASSERTIONS"), so the calls are removed from builds that don't define that
	/// symbol.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = true;

		private static void Fail(string message, string userMessage)
		{
			if (raiseExceptions)
			{
				throw new AssertionException(message, userMessage);
			}
			Debug.LogError("Assertion failed: " + message + (userMessage == null ? "" : " " + userMessage));
		}

		public static void IsTrue(bool condition) { IsTrue(condition, null); }

		public static void IsTrue(bool condition, string message)
		{
			if (!condition)
			{
				Fail("Assertion failed. Value was False\nExpected: True", message);
			}
		}

		public static void IsFalse(bool condition) { IsFalse(condition, null); }

		public static void IsFalse(bool condition, string message)
		{
			if (condition)
			{
				Fail("Assertion failed. Value was True\nExpected: False", message);
			}
		}

		public static void IsNull<T>(T value) where T : class { IsNull(value, null); }

		public static void IsNull<T>(T value, string message) where T : class
		{
			if (!IsNullLike(value))
			{
				Fail("Assertion failed. Value was not Null\nExpected: Null", message);
			}
		}

		public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }

		public static void IsNotNull<T>(T value, string message) where T : class
		{
			if (IsNullLike(value))
			{
				Fail("Assertion failed. Value was Null\nExpected: Value was not Null", message);
			}
		}

		// A destroyed engine object counts as null, as with Unity's == operator.
		private static bool IsNullLike(object value)
		{
			if (value is UnityEngine.Object o)
			{
				return o == null;
			}
			return value == null;
		}

		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

		public static void AreEqual<T>(T expected, T actual, string message)
		{
			bool same = expected is UnityEngine.Object || actual is UnityEngine.Object
				? (object)expected as UnityEngine.Object == (object)actual as UnityEngine.Object
				: EqualityComparer<T>.Default.Equals(expected, actual);
			if (!same)
			{
				Fail("Assertion failure. Values are not equal.\nExpected: " + expected + " == " + actual, message);
			}
		}

		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }

		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual))
			{
				Fail("Assertion failure. Values are equal.\nExpected: " + expected + " != " + actual, message);
			}
		}

		public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, 1E-05f, null); }
		public static void AreApproximatelyEqual(float expected, float actual, string message) { AreApproximatelyEqual(expected, actual, 1E-05f, message); }
		public static void AreApproximatelyEqual(float expected, float actual, float tolerance) { AreApproximatelyEqual(expected, actual, tolerance, null); }

		public static void AreApproximatelyEqual(float expected, float actual, float tolerance, string message)
		{
			if (Math.Abs(expected - actual) > tolerance)
			{
				Fail("Assertion failure. Values are not close enough.\nExpected: " + expected + " == " + actual, message);
			}
		}

		public static void AreNotApproximatelyEqual(float expected, float actual) { AreNotApproximatelyEqual(expected, actual, 1E-05f, null); }

		public static void AreNotApproximatelyEqual(float expected, float actual, float tolerance, string message)
		{
			if (Math.Abs(expected - actual) <= tolerance)
			{
				Fail("Assertion failure. Values are too close.\nExpected: " + expected + " != " + actual, message);
			}
		}
	}
}
