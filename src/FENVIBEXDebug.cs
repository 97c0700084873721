/*
 * Wraps Unity's Debug logging so a call can pick the stack trace style for its log type. Overloads
 * that take a StackTraceLogType read the current setting for that log type, set the requested one,
 * log, and then restore the saved setting. The error overloads without one pass the current
 * setting, so the style stays as configured. Log and warning methods are marked
 * Conditional("LOG_ALL"), so the compiler drops calls to them unless LOG_ALL is defined at the
 * call site, while error and exception logging is always compiled in.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class FENVIBEXDebug
{
#region Log

	[Conditional("LOG_ALL")]
	public static void Log( object message )
	{
	}

	[Conditional("LOG_ALL")]
	public static void Log( object message, UnityEngine.Object context )
	{
	}

	[Conditional("LOG_ALL")]
	public static void Log( object message, StackTraceLogType stackTraceType )
	{
		// Passing null selects the overload taking a context; that call is itself conditional, so
		// it is kept only when LOG_ALL is defined for this file too.
		Log( message, null, stackTraceType );
	}

	[Conditional("LOG_ALL")]
	public static void Log( object message, UnityEngine.Object context, StackTraceLogType stackTraceType )
	{
		// The current setting for LogType.Log is saved so it can be put back after logging,
		// leaving later logs of this type unaffected.
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Log );
		Application.SetStackTraceLogType(LogType.Log, stackTraceType);
		// The requested style must be in place before this call and restored only after it, so the
		// order set, log, restore matters.
		Debug.Log( message, context );
		Application.SetStackTraceLogType(LogType.Log, priorStackTraceType);
	}

	[Conditional("LOG_ALL")]
	public static void LogFormat( string format, params object[] args )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogFormat( StackTraceLogType stackTraceType, string format, params object[] args )
	{
		LogFormat( null, stackTraceType, format, args );
	}

	[Conditional("LOG_ALL")]
	public static void LogFormat( UnityEngine.Object context, string format, params object[] args )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogFormat( UnityEngine.Object context, StackTraceLogType stackTraceType, string format, params object[] args )
	{
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Log );
		Application.SetStackTraceLogType( LogType.Log, stackTraceType );
		Debug.LogFormat( context, format, args );
		Application.SetStackTraceLogType( LogType.Log, priorStackTraceType );
	}

	[Conditional("LOG_ALL")]
	public static void LogWarning( object message )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogWarning( object message, UnityEngine.Object context )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogWarning( object message, StackTraceLogType stackTraceType )
	{
		LogWarning( message, null, stackTraceType );
	}

	[Conditional("LOG_ALL")]
	public static void LogWarning( object message, UnityEngine.Object context, StackTraceLogType stackTraceType )
	{
		// Warnings use the LogType.Warning setting, so only that type's setting is swapped here.
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Warning );
		Application.SetStackTraceLogType( LogType.Warning, stackTraceType );
		Debug.LogWarning( message, context );
		Application.SetStackTraceLogType( LogType.Warning, priorStackTraceType );
	}

	[Conditional("LOG_ALL")]
	public static void LogWarningFormat( string format, params object[] args )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogWarningFormat( StackTraceLogType stackTraceType, string format, params object[] args )
	{
		// Forwards with a null context to the four-argument overload below.
		LogWarningFormat( null, stackTraceType, format, args );
	}

	[Conditional("LOG_ALL")]
	public static void LogWarningFormat( UnityEngine.Object context, string format, params object[] args )
	{
	}

	[Conditional("LOG_ALL")]
	public static void LogWarningFormat( UnityEngine.Object context, StackTraceLogType stackTraceType, string format, params object[] args )
	{
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Warning );
		Application.SetStackTraceLogType( LogType.Warning, stackTraceType );
		Debug.LogWarningFormat( context, format, args );
		Application.SetStackTraceLogType( LogType.Warning, priorStackTraceType );
	}

	
	public static void LogError( object message )
	{
		LogError( message, null, Application.GetStackTraceLogType( LogType.Error ) );
	}
	
	public static void LogError( object message, UnityEngine.Object context )
	{
		LogError( message, context, Application.GetStackTraceLogType( LogType.Error ) );
	}

	public static void LogError( object message, StackTraceLogType stackTraceType )
	{
		LogError( message, null, stackTraceType );
	}

	/// <summary>
	/// This overload does the work for the three LogError overloads above.
	/// </summary>
	public static void LogError( object message, UnityEngine.Object context, StackTraceLogType stackTraceType )
	{
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Error );
		Application.SetStackTraceLogType( LogType.Error, stackTraceType );
		Debug.LogError( message, context );
		Application.SetStackTraceLogType( LogType.Error, priorStackTraceType );
	}

	public static void LogErrorFormat( string format, params object[] args )
	{
		LogErrorFormat( null, Application.GetStackTraceLogType( LogType.Error ), format, args );
	}

	public static void LogErrorFormat( StackTraceLogType stackTraceType, string format, params object[] args )
	{
		LogErrorFormat( null, stackTraceType, format, args );
	}

	public static void LogErrorFormat( UnityEngine.Object context, string format, params object[] args )
	{
		LogErrorFormat( context, Application.GetStackTraceLogType( LogType.Error ), format, args );
	}

	/// <summary>
	/// Every LogErrorFormat overload ends here, with a null context when none is given.
	/// </summary>
	public static void LogErrorFormat( UnityEngine.Object context, StackTraceLogType stackTraceType, string format, params object[] args )
	{
		StackTraceLogType priorStackTraceType = Application.GetStackTraceLogType( LogType.Error );
		Application.SetStackTraceLogType( LogType.Error, stackTraceType );
		Debug.LogErrorFormat( context, format, args );
		Application.SetStackTraceLogType( LogType.Error, priorStackTraceType );
	}	

	/// <summary>
	/// Exceptions go straight to Debug.LogException with no stack trace swap.
	/// </summary>
	public static void LogException( Exception e )
	{
		Debug.LogException( e );
	}
#endregion
}
