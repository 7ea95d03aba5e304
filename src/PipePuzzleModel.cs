using System;
using UnityEngine;
using FENVIBEX.MoM;

/// <summary>
/// A pipe puzzle layout: the 3x3 tiles row by row, and the edges where the route enters and leaves.
/// </summary>
[Serializable]
public class PipePuzzleModel : ScriptableObject
{
	[SerializeField]
	private int _difficulty;
	[SerializeField]
	private PipePuzzleManager.PuzzlePipeData.PipeTileData[] _layout;
	[SerializeField]
	private PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection _startLeft;
	[SerializeField]
	private PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection _exitRight;

	public int Difficulty
	{
		get { return _difficulty; }
	}

	public PipePuzzleManager.PuzzlePipeData.PipeTileData[] Layout
	{
		get { return _layout; }
	}

	public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Start_Left
	{
		get { return _startLeft; }
	}

	public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Exit_Right
	{
		get { return _exitRight; }
	}
}
