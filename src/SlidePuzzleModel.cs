using System;
using UnityEngine;
using FENVIBEX.MoM;

/// <summary>
/// A picture puzzle layout: the piece index at each grid cell, row by row.
/// </summary>
[Serializable]
public class SlidePuzzleModel : ScriptableObject
{
	[SerializeField]
	private int _difficulty;
	[SerializeField]
	private PicturePuzzleManager.PicturePuzzleType _size;
	[SerializeField]
	private int[] _layout;

	public int Difficulty
	{
		get { return _difficulty; }
	}

	public PicturePuzzleManager.PicturePuzzleType Size
	{
		get { return _size; }
	}

	public int[] Layout
	{
		get { return _layout; }
	}
}
