/*
 * Gets a component from a PlayMaker FsmGameObject's GameObject, returning null if the variable or
 * its value is null.
 */
using HutongGames.PlayMaker;
using UnityEngine;

public static class FENVIBEXPlaymakerExtensions 
{
	#region playmaker
	public static T GetComponent<T>( this FsmGameObject go ) where T : Component
	{
		if ( go == null || go.Value == null )
			return null;
		return go.Value.GetComponent<T>();
	}
	#endregion
}
