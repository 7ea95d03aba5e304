/*
 * Sends MOM/EXPLORE to the PlayMakerFSM on _node. When the node or its FSM is missing, the action
 * does nothing.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("This action triggers the node explore logic.")]
	public class ExploreNode : NodeActionBase
	{
		protected override void PerformAction()
		{
			if(_node != null)
			{
				PlayMakerFSM fsmNode = _node.GetComponent<PlayMakerFSM>();
				if(fsmNode != null)
				{
					fsmNode.SendEvent("MOM/EXPLORE");
				}
			}
		}
	}
}
