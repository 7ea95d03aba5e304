/*
 * Declares a node type that adds nothing to MoM_NodeBase's behaviour.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_NodeFeature : MoM_NodeBase
	{
	}
}
