using UnityEngine;

/// <summary>
/// Class to represent a "Slot" in the Lock puzzle that a piece can be put into
/// </summary>
public class LockPuzzleSocket : MonoBehaviour {
	
	// State
	private bool _isOccupied;	// Denotes if a slot is already taken by a puzzle piece
	private int _locationX;		// X location in grid
	private int _locationY;		// Y location in grid
	
	// Public interface
	public bool IsOccupied {
		get {
			return _isOccupied;
		}
		set {
			_isOccupied = value;
		}
	}
	
	/// <summary>
	/// Grid column, set by CreateSocketGrid.
	/// </summary>
	public int LocationX {
		get {
			return _locationX;
		}
		set {
			_locationX = value;
		}
	}
	
	public int LocationY {
		get {
			return _locationY;
		}
		set {
			_locationY = value;
		}
	}
}
