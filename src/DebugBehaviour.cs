using System;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class DebugBehaviour
{
	public static bool IsDebugMode
	{
		get
		{
			bool isDebug = false;
			#if DEBUG_MODE_ALL
			isDebug = true;
			#endif
			return isDebug;
		}
	}

#region Log

	[Conditional("DEBUG_MODE_ALL")]
	public static void Log( object obj )
	{
		Debug.Log( obj );
	}

	[Conditional("DEBUG_MODE_ALL")]
	public static void LogFormat( string format, params object[] args )
	{
		Debug.LogFormat( format, args );
	}


	[Conditional("DEBUG_MODE_ALL")]
	public static void LogWarning( object obj )
	{
		Debug.LogWarning( obj );
	}

	[Conditional("DEBUG_MODE_ALL")]
	public static void LogWarningFormat( string format, params object[] args )
	{
		Debug.LogWarningFormat( format, args );
	}

	
	public static void LogError( object obj )
	{
		Debug.LogError( obj );
	}

	public static void LogErrorFormat( string format, params object[] args )
	{
		Debug.LogErrorFormat( format, args );
	}

	public static void LogException( Exception e )
	{
		Debug.LogException( e );
	}
#endregion
}
