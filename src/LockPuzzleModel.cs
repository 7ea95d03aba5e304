using System;
using UnityEngine;

/// <summary>
/// A sliding lock layout: the pieces with their lengths, positions and directions.
/// </summary>
[Serializable]
public class LockPuzzleModel : ScriptableObject
{
	[SerializeField]
	private int _difficulty;
	[SerializeField]
	private LockPuzzlePiece.PuzzlePieceData[] _puzzlePieces;

	public int Difficulty
	{
		get { return _difficulty; }
	}

	public LockPuzzlePiece.PuzzlePieceData[] PuzzlePieces
	{
		get { return _puzzlePieces; }
	}
}
