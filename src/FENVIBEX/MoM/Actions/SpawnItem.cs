/*
 * Spawns an item and announces it with a popup. The item is either the configured ItemModel or a
 * random one drawn from Filter and the trait masks. With a spawn point, the item is placed on it
 * and the popup is anchored to the spawned node. Without one, the item goes through the manager's
 * general spawn and the popup sits at Pivot with no anchor. Every path ends in OnProgress, which
 * logs the message, hides the popup, finishes and sends NEXT.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	public class SpawnItem : SpawnItemBase
	{
		public override void OnEnter()
		{
			ItemModel itemToSpawn = null;

			// An item set in the editor takes precedence. Otherwise a random match for Filter and
			// the traits is requested, which may return none.
			if ( this.Item == null )
			{
				itemToSpawn = MoM_ItemManager.GetRandomItem( this.Filter, this.RequiredTraits, this.ExcludeTraits );
			}
			else
			{
				itemToSpawn = this.Item;
			}

			if( itemToSpawn != null )
			{
				if( this.SpawnPoint != null )
				{
					MoM_SpawnPoint spawnPoint = this.SpawnPoint.GetComponent< MoM_SpawnPoint >();

					// A SpawnPoint object without a MoM_SpawnPoint component spawns nothing and
					// skips the popup.
					if( spawnPoint != null )
					{
						this._nodeSource = MoM_ItemManager.SpawnItemOnSpawnPoint( spawnPoint, itemToSpawn ); 
						this.Message.LocalizedValue = this.Message.ResolveLocalization( out _ );
						MessageViewManager.ShowNormal( this.Message,
														    this.GetStyle(),
														    this.GetPlacement(),
														    this.OnProgress );
					}
					else
					{
						this.OnProgress();
					}
				}
				else
				{
					this._nodeSource = MoM_ItemManager.SpawnItem( itemToSpawn );
					this.Message.LocalizedValue = this.Message.ResolveLocalization( out _ );
					MessageViewManager.ShowNormal( this.Message,
													    this.GetStyle(),
													    new PopupPlacement( false, Pivot, Vector3.zero ),
													    this.OnProgress );
				}
			}
			else
			{
				// When no item is available, the action moves on without spawning or showing
				// anything.
				this.OnProgress();
			}
		}

		public override void Reset()
		{
			this._nodeSource = null;
			this.Message = new MoM_LocalizationPacket();

			base.Reset(); 
		}

		public override string ErrorCheck()
		{
			string error = null;

			if( !Message.IsValid( out error ) )
			{
				return error;
			}

			// The first insert that would pick a random monster or item decides the error, since
			// this action only spawns its one item.
			for( int i = 0; i < Message.Inserts.Length; ++i )
			{
				if( Message.Inserts[i] != null )
				{
					if( Message.Inserts[i].Filter == LocalizationFilterType.RandomMonster )
					{
						return "Cannot spawn new random monster in SpawnItem action";
					}
					else if( Message.Inserts[i].Filter == LocalizationFilterType.RandomItem )
					{
						return "Cannot spawn additional items in SpawnItem action";
					}
				}
			}

			return base.ErrorCheck();
		}

		private void OnProgress()
		{
			if( Message != null )
			{
				// OnProgress is reached on every path, so the message is logged even when no item
				// was spawned.
				MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			}

			MessageViewManager.Hide();
			this.Finish();

			if( this.Fsm != null )
				this.Fsm.Event( "NEXT" );
		}

		protected PopupStyle GetStyle()
		{
			// The popup shows the sprite of the spawned node's SpriteRenderer. Without a spawned
			// node, the default style is used.
			if( _nodeSource != null )
			{
				SpriteRenderer spriteRenderer = _nodeSource.gameObject.GetComponent< SpriteRenderer >();
				return new PopupStyle( spriteRenderer.sprite );
			}

			return default( PopupStyle );
		}

		protected PopupPlacement GetPlacement()
		{
			if( _nodeSource != null && _nodeSource.gameObject != null )
			{
				return new PopupPlacement( true, Pivot, _nodeSource.gameObject.transform.position );
			}
			else
			{
				return new PopupPlacement( false, Pivot, Vector3.zero );
			}
		}

		public PopupPlacement.PopupCenterOn Pivot;

		private MoM_NodeBase _nodeSource;

		public MoM_LocalizationPacket Message = new MoM_LocalizationPacket();
	}
}
