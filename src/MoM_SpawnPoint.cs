using UnityEngine;
using FENVIBEX.MoM;
using FENVIBEX.Common;

public class MoM_SpawnPoint : MonoBehaviour
{
	#region private fields
	/// <summary>
	/// Taken from the direct parent in Start, so a spawn point has to sit right under its tile, or
	/// the parent lookup fails.
	/// </summary>
	private MoM_MapTile _hostTile;	// Represents what tile the spawn point will technically be on
	#endregion
	
	#region public fields
	public MoM_SpawnPoint FallbackPoint;	// In case traits such as Flying throw some monsters off this spawn point
	#endregion
	
	#region public properties
	public MoM_MapTile HostTile
	{
		get { return _hostTile; }
	}
	#endregion
	
	#region Unity lifecycle
	private void Start()
	{
		// Registered before the host tile is looked up, so it is listed even if that lookup fails.
		Manager<MoM_SpawnPoint>.AddItem(this);
		_hostTile = transform.parent.GetComponent<MoM_MapTile>();
	}
	#endregion
}
