/*
 * Flags a room through the room manager. Value true adds the room and false clears it, while
 * SetCurrentFlareAlso decides whether the current set changes too.
 */
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	[HutongGames.PlayMaker.Tooltip( "Add one or more tiles to the current tiles. Current tiles get cleared each round." )]
	public class SetRoomFlare : FsmStateAction
	{
		public override void Reset()
		{
			if( Value != null ) {
				Value.Value = true;
			}

			if( SetCurrentFlareAlso != null ) {
				SetCurrentFlareAlso.Value = true;
			}
		}

		public override void OnEnter()
		{
			if( Room == null ) {
				Debug.LogWarning( "Tile is null!" );
				Finish();
				return;
			}

			// An unset SetCurrentFlareAlso counts as false, even though Reset and the field
			// initializer set it to true.
			bool toCurrent = (SetCurrentFlareAlso != null) && SetCurrentFlareAlso.Value;

			// When Value is unset, neither add nor clear runs.
			if( Value != null ) {
				if( Value.Value ) {
					MoM_RoomManager.AddRoom( Room, toCurrent );
				} else {
					MoM_RoomManager.ClearRoom( Room, toCurrent );
				}
			}

			Finish();
		}

		public RoomModel Room;

		public FsmBool SetCurrentFlareAlso = true;
		public FsmBool Value = true;
	}
}
