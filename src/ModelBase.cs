/*
 * Base ScriptableObject for models, exposing a serialized integer id as a read-only Id.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelBase : ScriptableObject
{
	[SerializeField]
	protected int _id;

	public int Id {
		get { return _id; }
	}

}
