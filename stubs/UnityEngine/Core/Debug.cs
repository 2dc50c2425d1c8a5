// Stand-in for the Unity engine: Debug writes to the console and raises Application.logMessageReceived; drawing does nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public enum LogOption
	{
		None,
		NoStacktrace
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);

		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }

		bool logEnabled { get; set; }

		LogType filterLogType { get; set; }

		bool IsLogTypeAllowed(LogType logType);

		void Log(LogType logType, object message);

		void Log(LogType logType, object message, Object context);

		void Log(LogType logType, string tag, object message);

		void Log(object message);

		void Log(string tag, object message);

		void LogWarning(string tag, object message);

		void LogError(string tag, object message);

		void LogFormat(LogType logType, string format, params object[] args);

		void LogException(Exception exception);
	}

	internal sealed class ConsoleLogHandler : ILogHandler
	{
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string message = format;
			if (args != null && args.Length > 0)
			{
				try
				{
					message = string.Format(format, args);
				}
				catch (FormatException)
				{
					// A format that does not match its arguments is caught here and the arguments
					// are appended instead, whereas Unity lets string.Format throw.
					message = format + " " + string.Join(", ", args);
				}
			}
			// The stack trace handed on is always null for these messages, and the context is
			// ignored; Unity passes the caller's stack trace to logMessageReceived and uses the
			// context to highlight the object in the Editor.
			Debug.Write(logType, message, null);
		}

		public void LogException(Exception exception, Object context)
		{
			Debug.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler)
		{
			this.logHandler = logHandler;
			logEnabled = true;
			filterLogType = LogType.Log;
		}

		public ILogHandler logHandler { get; set; }

		public bool logEnabled { get; set; }

		public LogType filterLogType { get; set; }

		public bool IsLogTypeAllowed(LogType logType)
		{
			if (!logEnabled)
			{
				return false;
			}
			if (logType == LogType.Exception)
			{
				return true;
			}
			if (filterLogType == LogType.Exception)
			{
				return false;
			}
			return logType <= filterLogType;
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public void Log(LogType logType, object message)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, null, "{0}", Text(message));
			}
		}

		public void Log(LogType logType, object message, Object context)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, context, "{0}", Text(message));
			}
		}

		public void Log(LogType logType, string tag, object message)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, null, "{0}: {1}", tag, Text(message));
			}
		}

		public void Log(LogType logType, string tag, object message, Object context)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, context, "{0}: {1}", tag, Text(message));
			}
		}

		public void Log(object message)
		{
			Log(LogType.Log, message);
		}

		public void Log(string tag, object message)
		{
			Log(LogType.Log, tag, message);
		}

		public void LogWarning(string tag, object message)
		{
			Log(LogType.Warning, tag, message);
		}

		public void LogError(string tag, object message)
		{
			Log(LogType.Error, tag, message);
		}

		public void LogFormat(LogType logType, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, null, format, args);
			}
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType))
			{
				logHandler.LogFormat(logType, context, format, args);
			}
		}

		public void LogException(Exception exception)
		{
			LogException(exception, null);
		}

		public void LogException(Exception exception, Object context)
		{
			if (logEnabled)
			{
				logHandler.LogException(exception, context);
			}
		}
	}

	public static class Debug
	{
		private static readonly Logger defaultLogger = new Logger(new ConsoleLogHandler());

		// Stand-in only: when false, messages still reach Application.logMessageReceived but are not printed.
		public static bool writeToConsole = true;

		public static ILogger unityLogger
		{
			get
			{
				return defaultLogger;
			}
		}

		public static bool isDebugBuild
		{
			get
			{
				// Always true in this stub; Unity gives true only in the Editor and in development
				// builds.
				return true;
			}
		}

		public static bool developerConsoleVisible { get; set; }

		internal static void Write(LogType type, string message, string stackTrace)
		{
			if (writeToConsole)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.WriteLine(prefix + message);
			}
			Application.RaiseLog(message, stackTrace, type);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			defaultLogger.Log(LogType.Log, message);
		}

		public static void Log(object message, Object context)
		{
			defaultLogger.Log(LogType.Log, message, context);
		}

		public static void LogFormat(string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Log, format, args);
		}

		public static void LogFormat(Object context, string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Log, context, format, args);
		}

		/// <summary>
		/// logOptions is ignored here, so NoStacktrace has no effect, unlike Unity.
		/// </summary>
		public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args)
		{
			defaultLogger.LogFormat(logType, context, format, args);
		}

		public static void LogWarning(object message)
		{
			defaultLogger.Log(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			defaultLogger.Log(LogType.Warning, message, context);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Warning, format, args);
		}

		public static void LogWarningFormat(Object context, string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Warning, context, format, args);
		}

		public static void LogError(object message)
		{
			defaultLogger.Log(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			defaultLogger.Log(LogType.Error, message, context);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Error, format, args);
		}

		public static void LogErrorFormat(Object context, string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Error, context, format, args);
		}

		public static void LogException(Exception exception)
		{
			defaultLogger.LogException(exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			defaultLogger.LogException(exception, context);
		}

		public static void LogAssertion(object message)
		{
			defaultLogger.Log(LogType.Assert, message);
		}

		public static void LogAssertion(object message, Object context)
		{
			defaultLogger.Log(LogType.Assert, message, context);
		}

		public static void LogAssertionFormat(string format, params object[] args)
		{
			defaultLogger.LogFormat(LogType.Assert, format, args);
		}

		/// <summary>
		/// These asserts are always compiled in; Unity marks Debug.Assert with
		/// Conditional("UNITY_ASSERTIONS"), so its calls vanish from builds without that symbol.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				defaultLogger.Log(LogType.Assert, "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				defaultLogger.Log(LogType.Assert, message);
			}
		}

		public static void Assert(bool condition, object message, Object context)
		{
			if (!condition)
			{
				defaultLogger.Log(LogType.Assert, message, context);
			}
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				defaultLogger.Log(LogType.Assert, message);
			}
		}

		public static void Assert(bool condition, Object context)
		{
			if (!condition)
			{
				defaultLogger.Log(LogType.Assert, (object)"Assertion failed", context);
			}
		}

		public static void AssertFormat(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				defaultLogger.LogFormat(LogType.Assert, format, args);
			}
		}

		/// <summary>
		/// Does nothing here; Unity pauses the Editor.
		/// </summary>
		public static void Break()
		{
		}

		public static void ClearDeveloperConsole()
		{
		}

		/// <summary>
		/// All DrawLine and DrawRay overloads draw nothing in this stub; Unity draws the line in
		/// the Scene view, and in the Game view when gizmos are on.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}
	}
}
