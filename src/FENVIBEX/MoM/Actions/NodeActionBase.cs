using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	public abstract class NodeActionBase : FsmStateAction
	{
		public override void OnEnter()
		{
			// The target is resolved once and cached, so later entries act on the same node.
			if( _node == null )
			{
				if( NodeObject != null && NodeObject.Value != null )
				{
					_node = NodeObject.GetComponent< Node >();
				}
				else if( Owner != null )
				{
					// Without a NodeObject the FSM's own GameObject is the node.
					_node = Owner.GetComponent< Node >();
				}
			}

			if( _node != null )
			{
				PerformAction();
			}

			Finish();
		}

		/// <summary>
		/// A NodeObject that is given must carry a Node.
		/// </summary>
		public override string ErrorCheck()
		{
			if( NodeObject != null && NodeObject.Value != null && NodeObject.GetComponent< Node >() == null )
			{
				return "Specified NodeObject has no Node";
			}

			return base.ErrorCheck();
		}

		protected abstract void PerformAction();

		[CheckForComponent(typeof(Node))]
		public FsmGameObject NodeObject;

		protected Node _node;
	}
}
