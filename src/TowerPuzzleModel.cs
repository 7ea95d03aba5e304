using System;
using System.Collections.Generic;
using UnityEngine;
using FENVIBEX.MoM;

/// <summary>
/// A tower puzzle layout: the discs stacked in each of the three zones.
/// </summary>
[Serializable]
public class TowerPuzzleModel : ScriptableObject
{
	[SerializeField]
	private int _difficulty;
	[SerializeField]
	private TowerPuzzleManager.TowerPuzzleType _size;
	[SerializeField]
	private List<int> _zone1;
	[SerializeField]
	private List<int> _zone2;
	[SerializeField]
	private List<int> _zone3;

	public int Difficulty
	{
		get { return _difficulty; }
	}

	public TowerPuzzleManager.TowerPuzzleType Size
	{
		get { return _size; }
	}

	public List<int> Zone_1
	{
		get { return _zone1; }
	}

	public List<int> Zone_2
	{
		get { return _zone2; }
	}

	public List<int> Zone_3
	{
		get { return _zone3; }
	}
}
