/*
 * Lets an FsmGameObject call GetComponent, returning null when it or its Value is null.
 */
using HutongGames.PlayMaker;

public static class FENVIBEXPlaymakerExtensions {
	
	public static T GetComponent<T>(this FsmGameObject go) where T: UnityEngine.Component{
		if (go == null || go.Value == null) return null;
		return go.Value.GetComponent<T>();
	}
}
