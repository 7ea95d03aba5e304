/*
 * Spawns a monster and announces it with a popup. The monster is the configured one or a random
 * pick by traits. The spawn point is the configured one, or else a random one on Tile, or else a
 * random one anywhere. If any step gives nothing, OnProgress moves the FSM on without spawning.
 * After a spawn, the action may set a name and toughness, logs the message for the round and shows
 * it with OnProgress as the callback.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	public class SpawnMonster : FsmStateAction
	{
		public override void OnEnter()
		{
			MonsterModel monsterToSpawn = this.Monster;
			if( monsterToSpawn == null )
			{
				monsterToSpawn = MoM_MonsterManager.GetRandomMonster( this.RequiredTraits, this.ExcludeTraits );
				if( monsterToSpawn == null )
				{
					OnProgress();
					return;
				}
			}

			MoM_SpawnPoint spawnPoint = this.SpawnPoint;
			if( spawnPoint == null )
			{
				if( this.Tile == null )
				{
					spawnPoint = MoM_SpawnPointManager.GetRandomSpawnPoint();
				}
				else
				{
					spawnPoint = MoM_SpawnPointManager.GetRandomSpawnPointOnTile( Tile );
					if( spawnPoint == null )
					{
						OnProgress();
						return;
					}
				}
			}

			// Every chosen point, whether configured or random, must pass the validity check. A
			// failing point is replaced by FindFallback, and when there is no fallback the action
			// ends without a spawn.
			if( !MoM_SpawnPointManager.IsSpawnPointValid( spawnPoint ) )
			{
				spawnPoint = MoM_SpawnPointManager.FindFallback( spawnPoint );
				if( spawnPoint == null )
				{
					OnProgress();
					return;
				}
			}

			// An empty or missing MonsterName key passes null to the spawn call.
			string monsterName = ( this.MonsterName != null && !string.IsNullOrEmpty( MonsterName.Key ) ) ? MonsterName.Key : null;
			this._nodeSource = MoM_MonsterManager.SpawnMonsterOnSpawnPoint( spawnPoint, monsterToSpawn, monsterName );
			MoM_NodeMonster newMonster = _nodeSource as MoM_NodeMonster;
			// A Health of 0 or less keeps the model's toughness. For example, Health 5 sets
			// Toughness to 5.
			if( ( newMonster != null ) && ( this.Health != null ) && ( this.Health.Value > 0 ) )
			{
				newMonster.Toughness = ( Health != null ) ? Health.Value : 0;
			}

			Message.LocalizedValue = Message.ResolveLocalization( out _ );

			PopupStyle style = GetStyle();
			PopupPlacement placement = GetPlacement();

			// The message is logged before it is shown, and only after a spawn has been made.
			MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			MessageViewManager.ShowNormal( this.Message, style, placement, OnProgress );
		}

		public override string ErrorCheck()
		{
			string error = null;

			if( !Message.IsValid( out error ) )
			{
				return error;
			}

			for( int i = 0; i < Message.Inserts.Length; ++i )
			{
				if( Message.Inserts[i] != null )
				{
					// Inserts that would pull a random monster or item are refused, and the first
					// one found sets the error.
					if( Message.Inserts[i].Filter == LocalizationFilterType.RandomMonster )
					{
						return "Cannot spawn additional monsters in SpawnMonster action";
					}
					else if( Message.Inserts[i].Filter == LocalizationFilterType.RandomItem )
					{
						return "Cannot spawn new items in SpawnMonster action";
					}
				}
			}

			return base.ErrorCheck();
		}

		public override void Reset()
		{
			this.Monster = null;
			this.RequiredTraits = MonsterTraits.NONE;
			this.ExcludeTraits = MonsterTraits.NONE;
			this.Tile = null;
			this.SpawnPoint = null;
			this.Pivot = PopupPlacement.PopupCenterOn.Porthole;
			// The default message uses the MostRecentMonster filter, the same as the field
			// initializer.
			this.Message = new MoM_LocalizationPacket( null, LocalizationFilterType.MostRecentMonster );

			base.Reset();
		}

		private void OnProgress()
		{
			MessageViewManager.Hide(); 
			this.Finish();

			if( this.Fsm != null )
				this.Fsm.Event( "NEXT" );
		}

		private FENVIBEX.Common.PopupStyle GetStyle()
		{
			PopupStyle style;
			// The popup shows the node's sprite and, for a monster, the token sprite for its
			// CopyID.
			Sprite sourceSprite = this._nodeSource != null ? this._nodeSource.NodeSprite : null;
			MoM_NodeMonster monster = this._nodeSource as MoM_NodeMonster;

			if( monster != null )
			{
				style = new PopupStyle( sourceSprite, MoM_NodeMonster.GetSpriteForToken( monster.CopyID ) );
			}
			else
			{
				style = new PopupStyle( sourceSprite );
			}

			return style;
		}

		private FENVIBEX.Common.PopupPlacement GetPlacement()
		{
			// The popup is anchored to the monster only when a SpawnPoint was configured. Random
			// placement gives an unanchored popup at Pivot.
			if( this.SpawnPoint == null )
			{
				return new PopupPlacement( false, this.Pivot, Vector3.zero );
			}
			else if( _nodeSource != null && _nodeSource.gameObject != null )
			{
				return new PopupPlacement( true, Pivot, _nodeSource.gameObject.transform.position );
			}
			else
			{
				return new PopupPlacement( false, Pivot, Vector3.zero );
			}
		}

		public MonsterModel Monster;

		public MoM_LocalizationPacket Message = new MoM_LocalizationPacket( null, LocalizationFilterType.MostRecentMonster );

		public LocalizationPacket MonsterName = new LocalizationPacket();

		public MonsterTraits RequiredTraits = MonsterTraits.NONE;
		public MonsterTraits ExcludeTraits = MonsterTraits.NONE;

		public MoM_MapTile Tile;

		public MoM_SpawnPoint SpawnPoint;

		public PopupPlacement.PopupCenterOn Pivot;

		public FsmInt Health;

		private MoM_NodeBase _nodeSource;
	}
}
