/*
 * Shows a message like DisplayMessage, but first reveals the source node and, for nodes that are
 * neither monsters nor items, places a pooled highlight behind it. When the popup hides, the
 * action finishes and returns the highlight to the pool. The node's sorting order is restored once
 * clearing completes, and NEXT is sent.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;

	[ActionCategory("Mansions of Madness")]
	public class DisplayMessageAndReveal : DisplayMessageBase
	{
		[HutongGames.PlayMaker.Tooltip("The source of the message")]
		[RequiredField]
		public FsmGameObject MessageSource;

		GameViewHighlight _highlight;

		/// <summary>
		/// Pivot is set after base.Reset so this action defaults to placing the popup outside the
		/// icon.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			Pivot = PopupPlacement.PopupCenterOn.OutsideIcon;
		}

		protected override void PerformAction()
		{
			this.BeginDisplayMessage(MessageSource);
			if(_nodeSource != null)
			{
				_nodeSource.Reveal(true);
			}
			else
			{
				Debug.LogError("Reveal Node With Message is missing a source node.");
			}

			MessageViewManager.ShowNormal(
			                              this.Message, 
			                              this.GetStyle(),
			                              this.GetPlacement(),
			                              this.OnProgress);

			// Monsters and items get the reveal and the message but no highlight.
			if(_nodeSource is MoM_NodeMonster || _nodeSource is MoM_NodeItem)
			{
				return;
			}


			// The node is raised two sorting steps and the highlight sits one below it; for
			// example, a node at order 5 moves to 7 with the highlight at 6.
			HighlightPool.HighlightNode(_nodeSource, 0, false, delegate(GameViewHighlight newObject) 
			                            {
				if(newObject != null && _nodeSource != null)
				{
					_nodeSource.SortingOrder += 2;
					newObject.InitializeHighlight(_nodeSource.NodeSprite, MoM_Globals.Color_Highlights);
					newObject.SetSortingLayer(_nodeSource.SortingLayerName, _nodeSource.SortingOrder - 1);
				}
				
				// This is stored even when null, so OnHideFinished clears only a highlight that
				// was actually created.
				_highlight = newObject;
			});
		}
		
		protected void OnHideFinished()
		{
			this.FinishAction();

			if(_highlight != null)
			{
				HighlightPool.ClearHighlight(_highlight, OnClearHighlightCompleted);
				_highlight = null;
			}

			if(Fsm != null)
			{
				Fsm.Event("NEXT");
			}
		}

		/// <summary>
		/// Runs after the pool has cleared the highlight and puts the node back at
		/// OriginalSortingOrder.
		/// </summary>
		private void OnClearHighlightCompleted()
		{
			if(_nodeSource != null)
			{
				_nodeSource.SortingOrder = _nodeSource.OriginalSortingOrder;
			}
		}
		
		private void OnProgress()
		{
			this.LogMessage();
			MessageViewManager.Hide(true, this.OnHideFinished);
		}
	}
}
